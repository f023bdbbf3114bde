/*
 * Holds player settings as static properties that read PlayerPrefs on first access and return a
 * cached value after that. Each has a backing field plus a Set flag; the flag, not the field's
 * initial true, decides whether PlayerPrefs is read, and setters update the cache, set the flag
 * and write PlayerPrefs. Missing keys default to music on, SnuggleEnabled off and
 * GameCenterEnabled on.
 */
using UnityEngine;

public class Options
{
	private static bool musicEnabled = true;
	
	private static bool musicEnabledSet = false;
	public static bool MusicEnabled {
		get {
			if(!musicEnabledSet)
			{
				musicEnabled = PlayerPrefs.GetInt(PrefKeys.musicEnabled, 1) == 1;
				
				musicEnabledSet = true;
			}
			return musicEnabled;
		}
		set {
			musicEnabled = value;
			musicEnabledSet  = true;
			
			PlayerPrefs.SetInt(PrefKeys.musicEnabled, musicEnabled ? 1 : 0);
		}
	}
	
	
	private static bool snuggleEnabled = true;
	
	private static bool snuggleEnabledSet = false;
	public static bool SnuggleEnabled {
		get {
			// iPhone, iPhoneRetina and iPad always report true whatever is stored; the setter
			// still saves the value there.
			if(Utilities.platform == Platform.iPhone || Utilities.platform == Platform.iPhoneRetina || Utilities.platform == Platform.iPad)
				return true;
			
			if(!snuggleEnabledSet)
			{
				snuggleEnabled = PlayerPrefs.GetInt(PrefKeys.snuggleEnabled, 0) == 1;
				
				snuggleEnabledSet = true;
			}
			return snuggleEnabled;
		}
		set {
			snuggleEnabled = value;
			snuggleEnabledSet  = true;
			
			PlayerPrefs.SetInt(PrefKeys.snuggleEnabled, snuggleEnabled ? 1 : 0);
		}	
	}
	
	
	private static bool gameCenterEnabled = true;
	
	private static bool gameCenterEnabledSet = false;
	public static bool GameCenterEnabled {
		get {
			if(!GameCenterAvailable)
				return false;
			
			if(!gameCenterEnabledSet)
			{
				gameCenterEnabled = PlayerPrefs.GetInt(PrefKeys.gameCenterEnabled, 1) == 1;
				
				gameCenterEnabledSet = true;
			}
			return gameCenterEnabled;
		}
		set {
			gameCenterEnabled = value;
			gameCenterEnabledSet  = true;
			
			PlayerPrefs.SetInt(PrefKeys.gameCenterEnabled, gameCenterEnabled ? 1 : 0);
		}	
	}
	
	
	private static bool gameCenterAvailable = true;
	private static bool gameCenterAvailableSet = false;
	public static bool GameCenterAvailable {
		get {
			if(!gameCenterAvailableSet)
			{
				// Queried once and cached; unlike the others, its setter overrides the cache
				// without touching PlayerPrefs.
				gameCenterAvailable = GameCenterBinding.isGameCenterAvailable();
				gameCenterAvailableSet = true;
			}
			return gameCenterAvailable;
		}
		set {
			gameCenterAvailable = value;
			gameCenterAvailableSet = true;
		}
	}
}

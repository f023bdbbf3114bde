/*
 * Draws two centered IMGUI dialogs on one instance kept across scene loads: one asks the player to
 * rate the game, the other confirms a reset of all game data. PopRatingDialog and PopResetDialog
 * only set flags, and OnGUI draws each dialog while its flag is set. While a dialog is drawn, menu
 * input through LevelSelect and MenuGUIController is switched off; each button clears the flag and
 * switches input back on.
 */
using UnityEngine;

public class ModalDialog : MonoBehaviour {
	
	public GUIStyle dialogStyle;
	
	private bool testingBool = false;
	private bool showRatingDialog = false;
	private bool showResetDialog = false;
	
	public static ModalDialog singleton;
	
	private Vector2 ratingDialogSize = new Vector2(250, 210);

	private void Awake()
	{
		if(singleton == null)
		{
			singleton = this;
			DontDestroyOnLoad(this.gameObject);
		}
		else if(singleton != this)
		{
			Destroy(this.gameObject);
			return;
		}
	}
	
	public void PopRatingDialog(bool open)
	{
		// Only the three iOS platform values can open it; elsewhere the call just logs.
		if(Utilities.platform == Platform.iPhone || Utilities.platform == Platform.iPad
				|| Utilities.platform == Platform.iPhoneRetina)
			showRatingDialog = open;
		else
			Debug.Log ("Trying to show App Store rating dialog on non-iOS platform. Cancelling.");
	}
	
	public void PopResetDialog(bool open)
	{
		showResetDialog = open;
	}
	
	private void OnGUI()
	{
		if(showRatingDialog)
		{
			RatingDialogGUI();
		}
		if(showResetDialog)
		{
			ResetDialogGUI();
		}
	}
	
	private void RatingDialogGUI()
	{
		// Runs on every OnGUI pass while the dialog is up, so input stays off for as long as it is
		// shown.
		EnableInput(false);
		
		// Centers the group: on a 480 by 320 screen the 250 by 210 dialog starts at x 115, y 55.
		// The reset dialog reuses this size, 20 shorter.
		GUI.BeginGroup(new Rect(Screen.width / 2 - ratingDialogSize.x / 2, Screen.height / 2 - ratingDialogSize.y/2, ratingDialogSize.x, ratingDialogSize.y));
		GUI.Box(new Rect(0, 0, ratingDialogSize.x, ratingDialogSize.y), string.Empty, dialogStyle);
		
		GUI.Label(new Rect(68, 20, 190, 50), "If you like our game\n    please rate it.");

		if(GUI.Button(new Rect(25, 80, 200, 30), "Rate it!"))
			Rate();
		if(GUI.Button(new Rect(25, 120, 200, 30), "Maybe later"))
			DismissRating(false);
		if(GUI.Button(new Rect(25, 160, 200, 30), "Never show this again"))
			DismissRating(true);
		
		GUI.EndGroup();
	}
	
	private void DismissRating(bool permanently)
	{
		if(permanently)
			PlayerPrefs.SetInt(PrefKeys.numTimesUntilShowRating, int.MaxValue);
		else
			PlayerPrefs.SetInt(PrefKeys.numTimesUntilShowRating, 20);
	
		showRatingDialog = false;

		EnableInput(true);
	}
	
	private void Rate()
	{
		// Rating also dismisses the dialog permanently, then opens a store page picked by
		// Options.SnuggleEnabled and by iPad versus iPhone platforms; other platforms open
		// nothing.
		DismissRating(true);
		
		if(Options.SnuggleEnabled)
		{
			if(Utilities.platform == Platform.iPad)
				Application.OpenURL("http://www.itunes.com/app/SnuggleTruckHD");
			else if(Utilities.platform == Platform.iPhone || Utilities.platform == Platform.iPhoneRetina)
				Application.OpenURL("http://www.itunes.com/app/SnuggleTruck");
		}
		else{
			if(Utilities.platform == Platform.iPad)
				Application.OpenURL("http://www.itunes.com/app/SmuggleTruckHD");
			else if(Utilities.platform == Platform.iPhone || Utilities.platform == Platform.iPhoneRetina)
				Application.OpenURL("http://www.itunes.com/app/SmuggleTruck");
		}
	}
	
	private void ResetDialogGUI()
	{
		EnableInput(false);
		
		GUI.BeginGroup(new Rect(Screen.width / 2 - ratingDialogSize.x / 2, Screen.height / 2 - ratingDialogSize.y/2, ratingDialogSize.x, ratingDialogSize.y-20));
		GUI.Box(new Rect(0, 0, ratingDialogSize.x, ratingDialogSize.y-20), string.Empty, dialogStyle);
		
		GUI.Label(new Rect(59, 20, 190, 50), "Reset all game data?");

		if(GUI.Button(new Rect(25, 80, 200, 30), "Reset"))
			Reset(true);
		if(GUI.Button(new Rect(25, 120, 200, 30), "Cancel"))
			Reset(false);
		
		GUI.EndGroup();
	}
	
	private void Reset(bool reset)
	{
		// MainMenu.singleton must exist when Reset is pressed.
		if(reset)
			MainMenu.singleton.ResetGame();
		
		showResetDialog = false;
		EnableInput(true);
	}
	
	private void EnableInput(bool enable=true)
	{
		LevelSelect.singleton.ToggleLevelList(enable);
		
		MenuGUIController.singleton.InputEnabled = enable;
	}
}

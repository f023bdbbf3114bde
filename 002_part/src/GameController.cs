/*
 * Runs one play session of a level. On wake it becomes the shared singleton and loads a level
 * object, using a built-in default if none was set. It then builds the level, applies theme, death
 * height, underground decoration and colliders, picks theme music and keeps the stored score.
 * During play it handles pause, restart and cursor hiding, and routes GUI button actions to itself
 * or to the level select. When the car raises the flag, EndGame saves the best score and merits
 * and runs the level-select slide-in; in the level editor it slows time and returns to edit mode
 * instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameController : MenuController {
	
	/// <summary>
	/// Static, so a level chosen before a scene load is still set here, and Awake only falls back
	/// to a default when nothing has set it.
	/// </summary>
	public static LevelObject levelObj;
	
	public Rigidbody carRb;
	public AudioClip victorySound;
	public AudioSource carAudio;
	public AudioClip drumAnticipation;
	public AudioClip babyCatchSound;
	public AudioSource musicAudio;
	public AudioClip[] desertMusicClips;
	public AudioClip[] undergroundMusicClips;
	public AudioClip[] forestMusicClips;
	public LevelTimer levelTimer;
	public TruckCamera gameCamScript;
	/// <summary>
	/// Set by RecalculateDeathHeight to deathHeightOffset below the lowest ground bottom.
	/// </summary>
	[HideInInspector] public float deathHeight;
	private GameGUIController gameGUICtrl;
	public bool gamePaused = false;
	
	public Animation bottomHUDAnimation;
	public Animation topHUDAnimation;
	public AudioClip menuMusicClip;
	public AudioClip clickClip;
	public DirtDecoSpawner uDecoSpawner;
	public LevelThemeManager levelThemeManager;
	public LevelSelect_TrophyCase trophyCase;
	/// <summary>
	/// Score string stored before this run, compared with the string saved after it so the trophy
	/// case can hide medals already owned.
	/// </summary>
	private LevelScore startingLevelScore;
	
	public static GameController singleton;
	
	/// <summary>
	/// Together with timeStationary, tracks how long the mouse has stayed still so the cursor can
	/// be hidden on standalone.
	/// </summary>
	private Vector2 lastMousePosition;
	private float timeStationary;
	
	[HideInInspector] public bool gameEventsEnabled = true; //Handles allowing the car to break flags, Babies to be caught, tnt to be destroyed etc
	[HideInInspector] public bool pauseAllowed = true; //Handles if pressing escape pauses the game
	
	private float deathHeightOffset = 10f;
	
	/// <summary>
	/// Starts at 0 and only goes down, so the result is never above 0 even if all ground lies
	/// higher, and it is 0 when no level is built.
	/// </summary>
	public float LowestGroundPieceBottomHeight {
		get {
			float lowestHeight = 0f;
			if(level != null) {
				foreach(GameObject g in level.groundTiles) {
					List<GameObject> frontRenderers = Utilities.GetChildrenWithTagContains(g.transform, Tags.frontTag);
					foreach(GameObject frontRendObj in frontRenderers) {
						// Find the bottom of the bounding box
						float localMinimum;
						// Game levels read the renderer's bounds; anywhere else the object's
						// position minus 30 stands in for its bottom.
						if(Utilities.IsGameLevel) {
							localMinimum = frontRendObj.renderer.bounds.min.y;
						}
						else {
							// Game bounds are broken in editor?
							// This is a hack
							localMinimum = frontRendObj.transform.position.y - 30;
						}
						
						if(localMinimum < lowestHeight) {
							lowestHeight = localMinimum;
						}
					}
				}
			}
			return lowestHeight;
		}
	}
	
	/// <summary>
	/// Static like levelObj and replaced each time CreateLevelFromLevelObject runs.
	/// </summary>
	public static Level level;
	
	/// <summary>
	/// Raised at the start of EndGame, before events and pausing are turned off.
	/// </summary>
	public event GameEndHandler GameEndEvent;
	
	void Awake () {
		// A second instance only logs a warning and still takes over the singleton.
		if(singleton != null) {
			Debug.LogWarning("There are more than one GameController instances in the scene. Fix this by removing all but one.");
		}
		singleton = this;
		
		gameGUICtrl = guiCtrl as GameGUIController;

		// Time scale is global and ShowDeathMenu and SlowTime can leave it at 0, so time is
		// resumed on every load.
		TimeScaler.Resume();
		
		if(levelObj == null) {
			if(Utilities.IsGameLevel) {
				Debug.LogWarning("Loading default TAKE IT EASY scene!");
				levelObj = LevelLoader.LoadLevelFromResources("Take It Easy");
			} else {
				Debug.LogWarning("Loading default LevelEditor scene!");
				levelObj = LevelLoader.LoadLevelFromResources("DesertSource");
			}
		}
		// RecalculateDeathHeight reads level.groundTiles, so the level has to be built before it
		// runs.
		CreateLevelFromLevelObject();
		
		levelThemeManager.ApplyLevelTheme();
		
		RecalculateDeathHeight();
		
		SpawnUnderGroundDeco(true);
		
		BoxColliderCreator.singleton.GenerateColliders();
		
		// A level type other than these three keeps whatever clip the source already had.
		if(levelObj.LevelType == LevelObject.LevelTypes.desert) {
			musicAudio.clip = desertMusicClips[Random.Range(0, desertMusicClips.Length)];
		}
		else if(levelObj.LevelType == LevelObject.LevelTypes.underground) {
			musicAudio.clip = undergroundMusicClips[Random.Range(0, undergroundMusicClips.Length)];
		}
		else if(levelObj.LevelType == LevelObject.LevelTypes.forest) {
			musicAudio.clip = forestMusicClips[Random.Range(0, forestMusicClips.Length)];
		}
		
		if(Options.MusicEnabled) {
			musicAudio.Play();
		}
		
		// Save level score at start for comparison later
		string startingScoreString = PlayerPrefs.GetString(PrefKeys.levelPrefPrefix + levelObj.Name, string.Empty);
		startingLevelScore = new LevelScore(startingScoreString);
		
		if(Utilities.IsGameLevel) {
			if(ObtaNoWebDetection.instance != null && ObtaNoWebDetection.iphone != null)
				ObtaNoWebDetection.instance.SendString("Game");
		}

		if(Utilities.IsGameLevel) {
			Screen.showCursor = false;
		}
	}
	
	void Start () {
		if(Utilities.IsLevelEditor) {
			// Handle toggling game events in level editor
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}
	
	public static Level CreateLevelFromLevelObject () {
		level = new Level(levelObj);
		
		return level;
	}
	
	/// <summary>
	/// Entering edit mode turns off events, pausing, decoration, music and this component's Update
	/// and shows the cursor. Leaving it reverses these and recomputes the death height, since the
	/// ground may have changed while editing.
	/// </summary>
	void HandleLevelEditorModeChanged (bool editModeEntered) {
		ToggleGameEventsAndPausing(!editModeEntered);
		
		SpawnUnderGroundDeco(!editModeEntered);
		
		if(editModeEntered) {
			TimeScaler.Resume();
			musicAudio.Stop();
		} else {
			RecalculateDeathHeight();
			if(Options.MusicEnabled) {
				musicAudio.Play();
			}
		}
		
		Screen.showCursor = editModeEntered;
		
		// With the component disabled, Update stops, so Escape, R and cursor hiding are not
		// handled in edit mode.
		enabled = !editModeEntered;
	}
	
	void OnDestroy () {
		if(Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			// Unregister level editor event
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}
	
	public void SpawnUnderGroundDeco (bool spawn) {
		if(!uDecoSpawner) {
			Debug.Log("uDecoSpawner is null");
			return;
		}
		
		if(spawn) {
			uDecoSpawner.PlaceItems();
		} else {
			uDecoSpawner.ClearItems();			
		}
	}
	
	/// <summary>
	/// Recalculates the death height based on the lowest ground piece
	/// </summary>
	public void RecalculateDeathHeight () {
		// With the lowest ground bottom at -25, the death height becomes -35.
		deathHeight = LowestGroundPieceBottomHeight - deathHeightOffset;
	}
	
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape)){
			// PauseGame turns pauseAllowed off, so the gamePaused check is what lets Escape
			// unpause again.
			if(pauseAllowed || gamePaused) {
				// In the editor, Escape returns to edit mode rather than opening the pause menu.
				if(Utilities.IsLevelEditor) {
					LevelEditor.singleton.ChangeLevelEditorMode(true);
				}
				else {
					if(gamePaused) {
						ResumeGame();
					}
					else {
						PauseGame();
					}
				}
			}
		}
		
		if(Input.GetKeyUp(KeyCode.R)) {
			if(Utilities.IsGameLevel) {
				RestartLevel();
			}
		}
		

		// On standalone, mouse movement of more than 0.1 pixels in a frame shows the cursor. After
		// 1.5 s without movement the cursor is hidden and the timer starts over.
		if(Utilities.platform == Platform.Standalone) {
			if(gameEventsEnabled) {
				float mouseDelta = Vector2.Distance(Input.mousePosition, lastMousePosition);
				if(mouseDelta > 0.1f) {
					Screen.showCursor = true;
					timeStationary = 0f;
				} else {
					timeStationary += Time.deltaTime;
					if(timeStationary > 1.5f) {
						Screen.showCursor = false;
						timeStationary = 0f;
					}
				}
			}
		}
		// Updated every frame even when the cursor check is skipped, so the next delta covers one
		// frame only.
		lastMousePosition = Input.mousePosition;
	}

	/// <summary>
	/// Action strings come from GUI buttons, and a string that matches no branch does nothing.
	/// </summary>
	public override void DoButtonAction(string action) {
		if(action == "resume") {
			ResumeGame();
		} else if(action == "restart") {
			RestartLevel();
		} else if(action == "backtomenu") {
			BackToMenu();
		} else if(action == "backtolevelselect") {
			BackToLevelSelect();
		} else if(action == "pause") {
			if(Utilities.IsLevelEditor) {
				LevelEditor.singleton.ChangeLevelEditorMode(true);
			}
			else {
				if(pauseAllowed) {
					PauseGame();
				}
			}
		} else if(action == "play") {
			LevelSelect.singleton.LoadLevel(LevelNames.game);
		} else if(action == "edit") {
			LevelSelect.singleton.LoadLevel(LevelNames.levelEditor);
		}
		
		// In main menu
		else if(action.Contains("medal:")) {
			int wordIndex = action.IndexOf(':') + 1;
			
			int length = action.Length - wordIndex;
			
			int medalIndex = int.Parse(action.Substring(wordIndex, length));
			
			// The click only sounds when ShowMedalData returns true.
			if(LevelSelect.singleton.ShowMedalData(medalIndex)) {
				// Sound play
				AudioManager.Singleton.Play(clickClip);
			}
		}
		else if(action == "selectNothing") {
			LevelSelect.singleton.ShowNextMedalData();
		}
		else if(action == "GameLevels") {
			LevelSelect.singleton.ShowGameLevels();
		}
		else if(action == "MyLevels") {
			LevelSelect.singleton.ShowMyLevels();
		}
		else if(action == "NewLevel") {
			LevelSelect.singleton.CreateNewLevel();
		}
		else if(action == "LevelListInput") {
			LevelSelect.singleton.LevelListInput();
		}
		else if(action == "deleteLevel") {
			LevelSelect.singleton.DeleteLevel();
		}
		
	}
	
	/// <summary>
	/// Undoes PauseGame: time, menu, fade, events and pausing return and the cursor is hidden
	/// again.
	/// </summary>
	void ResumeGame () {
		if(Utilities.IsGameLevel) {
			if(ObtaNoWebDetection.instance != null && ObtaNoWebDetection.iphone != null)
				ObtaNoWebDetection.instance.SendString("Game");
		}
		
		TimeScaler.Resume();
		gameGUICtrl.ShowPauseMenu(false);
		gameGUICtrl.FadeBlack(false);
		ToggleGameEventsAndPausing(true);
		Screen.showCursor = false;
		gamePaused = false;
	}
	
	/// <summary>
	/// gamePaused is set first, and time is paused last, after the menu and fade are asked to show.
	/// </summary>
	void PauseGame () {
		gamePaused = true;
		if(Utilities.IsGameLevel) {
			if(ObtaNoWebDetection.instance != null && ObtaNoWebDetection.iphone != null)
				ObtaNoWebDetection.instance.SendString("Pause");
		}
		
		ToggleGameEventsAndPausing(false);
		gameGUICtrl.ShowPauseMenu(true);
		gameGUICtrl.FadeBlack(true);
		Screen.showCursor = true;
		TimeScaler.Pause();
	}
	void RestartLevel () {
		TimeScaler.Resume();
		// Reloads the current scene, and Awake then rebuilds from the static levelObj that is
		// still set.
		Application.LoadLevel(Application.loadedLevel);
	}
	void BackToMenu () {
		TimeScaler.Resume();
		Application.LoadLevel(LevelNames.mainMenu);
	}
	void BackToLevelSelect () {
		TimeScaler.Resume();
		// The flag is stored before the main menu scene loads.
		PlayerPrefs.SetInt(PrefKeys.jumpToLevelSelect, 1);
		Application.LoadLevel(LevelNames.mainMenu);
	}
	
	public void ShowDeathMenu () {
		ToggleGameEventsAndPausing(false);
		
		if(Utilities.IsGameLevel) {
			gameGUICtrl.ShowDeathMenu(true);
			gameGUICtrl.FadeBlack(true);
			
			// Time is stopped directly here; the restart and menu paths call TimeScaler.Resume
			// before loading.
			Time.timeScale = 0;
			Screen.showCursor = true;
		}
		else if(Utilities.IsLevelEditor) {
			LevelEditor.singleton.ChangeLevelEditorMode(true);
		}
	}
	
	public void AllImmigrantsDied () {
		ToggleGameEventsAndPausing(false);
	}
	
	/// <summary>
	/// Both flags always change together here; leaving the pause menu depends on gamePaused
	/// instead.
	/// </summary>
	public void ToggleGameEventsAndPausing (bool _enabled) {
		gameEventsEnabled = _enabled;
		pauseAllowed = _enabled;
	}
	
	/// <summary>
	/// Fades use real time since start, so they still run while the time scale is 0. Volume falls
	/// 0.1 per real second, about 10 s from full. The menu clip then waits 5 s of scaled time,
	/// which WaitForSeconds counts, and rises back to 1 at the same rate.
	/// </summary>
	public IEnumerator FadeToMenuMusic () {
		float lastTime = Time.realtimeSinceStartup;
		while(true) {
			if(musicAudio.volume < .01f) {
				break;
			}
			else {
				musicAudio.volume -= (Time.realtimeSinceStartup - lastTime) * 0.1f;
				lastTime = Time.realtimeSinceStartup;
			}
			yield return null;
		}
		musicAudio.volume = 0;
		musicAudio.clip = menuMusicClip;
		yield return new WaitForSeconds(5f);
		musicAudio.Play();
		
		lastTime = Time.realtimeSinceStartup;
		while(true) {
			if(musicAudio.volume >= 1) {
				break;
			}
			else {
				musicAudio.volume += (Time.realtimeSinceStartup - lastTime) * 0.1f;
				lastTime = Time.realtimeSinceStartup;
			}
			yield return null;
		}
		musicAudio.volume = 1;
	}
	
	/// <summary>
	/// Called when the car has put the flag up
	/// </summary>
	public void EndGame () {
		if(GameEndEvent != null) {
			GameEndEvent();
		}
		
		ToggleGameEventsAndPausing(false);
		
		// GUI input stays off until SlowTime turns it back on in the editor.
		guiCtrl.InputEnabled = false;
		
		// Victory audio
		AudioManager.Singleton.Play(victorySound);
		
		levelTimer.StopTimer(false);
		
		if(Utilities.IsGameLevel) {
			if(Options.MusicEnabled) {
				StartCoroutine(FadeToMenuMusic());
			}
			
			// Save stats
			SaveStats();
			
			StartCoroutine(LevelSelectAnimation());
		} else {
			// In the editor there is no save or slide-in; SlowTime ends by switching back to edit
			// mode.
			StartCoroutine(SlowTime());
		}
	}
	
	/// <summary>
	/// In game levels SlowTime ends with the scale at 0. Clearing the target and waiting 0.2 real
	/// seconds follows, and then time runs again for the fake-realtime waits.
	/// </summary>
	IEnumerator SlowTimeAndStopCamera () {
		// Slow time since gameCamScript.target references the rigidbody
		yield return StartCoroutine(SlowTime());
		gameCamScript.target = null;
		
		yield return StartCoroutine(Utilities.WaitForRealtime(.2f));
		
		// @NOTE While we do the level select animation we want time to run so we can do
		// fake real time calculations based on Time.time
		TimeScaler.Resume();
	}
	
	IEnumerator LevelSelectAnimation () {
		if (levelObj.Name == "Tutorial") {
			guiCtrl.InputEnabled = false;
		}
		
		// These four run side by side, and only the fake-realtime waits below space the slide-ins,
		// 0.5, 2.8, 0.75 and 2 s apart.
		StartCoroutine(SlowTimeAndStopCamera());
		StartCoroutine(LowerVolume());
		topHUDAnimation.Play();
		StartCoroutine(DelayedAnimateBottomHUD());
		yield return StartCoroutine(Utilities.WaitForFakeRealtime(.5f));
		LevelSelect.singleton.SlideIn("TopBanner", 1f);
		yield return StartCoroutine(Utilities.WaitForFakeRealtime(2.8f));
		StartCoroutine(LevelSelect.singleton.BlackBars());
		LevelSelect.singleton.SlideIn("CenterArea", 2f);
		yield return StartCoroutine(Utilities.WaitForFakeRealtime(.75f));
		
		// Grab the newest level score
		string afterScoreString = PlayerPrefs.GetString(PrefKeys.levelPrefPrefix + levelObj.Name, string.Empty);
		LevelScore endingLevelScore = new LevelScore(afterScoreString);
		
		trophyCase.HideAchievedMedals(startingLevelScore, endingLevelScore);
		
		LevelSelect.singleton.SlideIn("TrophyCase", 1f);
		// The car and the immigrants are destroyed once the trophy case has started sliding in.
		Destroy(carRb.gameObject);
		Destroy(GameObject.Find("/allImmigrants"));
		LevelSelect.singleton.SlideIn("BottomBanner", 1f);
		StartCoroutine(LevelSelect.singleton.MoveScroller());
		Screen.showCursor = true;
		if(Utilities.IsGameLevel) {
			if(ObtaNoWebDetection.instance != null && ObtaNoWebDetection.iphone != null)
				ObtaNoWebDetection.instance.SendString("LevelSelect");
		}
		
		yield return StartCoroutine(Utilities.WaitForFakeRealtime(2f));
		// Started on LevelSelect, so the coroutine belongs to that object rather than this one.
		LevelSelect.singleton.StartCoroutine(LevelSelect.singleton.AnimateNewBestScores());
	}
	
	IEnumerator DelayedAnimateBottomHUD () {
		yield return new WaitForSeconds(1.5f);
		bottomHUDAnimation.Play();
	}
	
	void SaveStats () {
		// The new best starts as this run's score and is amended with the saved one. Merits are
		// worked out from the saved score to the new best, and then the merged score overwrites
		// the saved string.
		LevelScore endingLevelScore = new LevelScore(
			levelObj,
			levelTimer.CurrentTimeInMilliseconds,
			ImmigrantManager.Singleton.CaughtImmigrantCount);
		
		// The best possible score between the current score and the last score we had stored
		LevelScore newBestScore = new LevelScore(endingLevelScore);
		
		// Get saved score
		string savedScoreString = PlayerPrefs.GetString(PrefKeys.levelPrefPrefix + levelObj.Name, string.Empty);
		LevelScore savedScore = new LevelScore(savedScoreString);
		
		// Find better scores
		newBestScore.AmendWithBetterScores(savedScore);
		
		// Calculate and add points
		int earnedMerits = LevelScore.CalculateNewMerits(savedScore, newBestScore);
		AddToPlayerPoints(earnedMerits);
		
		// Save
		PlayerPrefs.SetString(PrefKeys.levelPrefPrefix + levelObj.Name, newBestScore.ToPrefString());
		
		// Update the selected level object's medals
		levelObj.RefreshLastMedalAchieved();
		
		// The level select's view of the last medal is refreshed right after the level object's,
		// so both see the new save.
		LevelSelect.singleton.RefreshLastMedalAchieved();
		
		if (levelObj.Name == "Tutorial") {
			PlayerPrefs.SetInt(PrefKeys.tutorialCompleted, 1);
		}
	}
	
	IEnumerator LowerVolume () {
		float lastTime = Time.realtimeSinceStartup;
		// Both volumes drop by 1 per real second, so from full they reach 0 in about 1 s; the loop
		// stops on the car volume alone.
		while(carAudio.volume > 0) {
			float delta = Time.realtimeSinceStartup - lastTime;
			lastTime = Time.realtimeSinceStartup;
			carAudio.volume -= delta;
			musicAudio.volume -= delta;
			yield return null;
		}
	}
	
	/// <summary>
	/// Stops once src passes 0.95, not 1; with speedMod 2 it rises from 0 in about 0.5 s.
	/// </summary>
	public IEnumerator RaiseVolume (AudioSource src, float speedMod) {
		float lastTime = Time.realtimeSinceStartup;
		while(src.volume < .95f) {
			float delta = Time.realtimeSinceStartup - lastTime;
			lastTime = Time.realtimeSinceStartup;
			src.volume += delta * speedMod;
			yield return null;
		}
	}
	
	IEnumerator SlowTime () {
		while(Time.timeScale > 0.01f) {
			// Fixed steps shrink with the scale, so scale 0.5 gives half the default step and
			// physics keeps its rate per scaled second. The scale drops by 2 per scaled second, so
			// the fall slows as it nears 0.
			Time.fixedDeltaTime = Mathf.Approximately(0, Time.timeScale) ? 0 : TimeScaler.defaultFixedDeltaTime / (1 / Time.timeScale);
			Time.timeScale -= 2f * Time.deltaTime;
			yield return null; 
		}
		
		// In the editor, time and input are restored and edit mode starts one frame later; in game
		// levels time stays fully stopped.
		if(Utilities.IsLevelEditor) {
			guiCtrl.InputEnabled = true;
			TimeScaler.Resume();
			yield return null;
			LevelEditor.singleton.ChangeLevelEditorMode(true);
		} else {
			Time.timeScale = 0;
			Time.fixedDeltaTime = 0;
		}
	}
	
	/// <summary>
	/// Adds to the stored total, counting from 0 when no total has been saved.
	/// </summary>
	public static void AddToPlayerPoints (int points) {
		int currentMerits = PlayerPrefs.GetInt(PrefKeys.playerPoints, 0);
		PlayerPrefs.SetInt(PrefKeys.playerPoints, currentMerits + points);
	}
	
	/// <summary>
	/// Signature for GameEndEvent subscribers, which take no arguments.
	/// </summary>
	public delegate void GameEndHandler();
}

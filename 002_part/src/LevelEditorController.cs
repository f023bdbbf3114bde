/*
 * Starts the level editor scene. Awake additively loads the game scene and waits one frame. It
 * then initialises the camera, editor GUI, editor, tabs and progress bar, and enters edit mode.
 * After that it maps button action strings to editor operations, most of which play positiveClick
 * as feedback.
 */
using UnityEngine;
using System.Collections;

public class LevelEditorController : MenuController {
	
	public static string levelEditorLevelName = "CaveSource";
	public static string defaultLevelEditorLevelName = "CaveSource";
	
	public AudioClip positiveClick;
	public AudioClip negativeClick;
	
	private Camera gameCamera;
	private Camera hudCamera;
	
	public static LevelEditorController singleton;
	
	// Use this for initialization
	void Awake () {
		
		singleton = this;
		
		Application.LoadLevelAdditive(LevelNames.game);
		// Init runs a frame later, after the additive load requested above has had a frame to take
		// effect.
		StartCoroutine(DelayedInit());
	}
	
	IEnumerator DelayedInit() {
		yield return null;
		Init();
	}
	
	void Init () {			
		// These Initialize calls must come before ChangeLevelEditorMode(true), because the
		// mode-change handlers use the camera object and HUD animation they look up.
		LevelEditorCam.singleton.Initialize();
		LevelEditorGUIController.singleton.Initialize();
		LevelEditor.singleton.Initialize();
		TabManager.singleton.Initialize();
		GameGUIController.singleton.HideGUI(true);
		
		LevelProgress.singleton.GenerateProgressBar();
		
		LevelEditor.singleton.ChangeLevelEditorMode(true);
	}
	
	override public void DoButtonAction (string action) {
		// Item actions are tested first, so an item name that happens to end in "Tab" still spawns
		// a prefab.
		if(action.StartsWith(TabManager.itemPrefix)) {
			GameObject spawnObj = TabManager.singleton.GetPrefab(action);
			if(spawnObj != null) {
				LevelEditor.singleton.SpawnPrefab(spawnObj);
			}
		}
		else if(action.EndsWith("Tab")) {
			TabManager.singleton.SelectTab(action);
			AudioManager.Singleton.Play(positiveClick);
		}
		else if(action == "PlayLevel") {
			LevelEditor.singleton.ChangeLevelEditorMode(false);
			AudioManager.Singleton.Play(positiveClick);
		}
		else if(action == "SaveLevel") {
			AudioManager.Singleton.Play(positiveClick);
			LevelEditor.singleton.SaveLevel();
		}
		else if(action == "ClearLevel") {
			// Clearing needs confirmation: DoClearLevel runs only on OK, and Cancel has no
			// callback.
			LevelEditorDialogs.singleton.EnableModalDialog(LevelEditorDialogs.defaultModalDialogLabel, "Are you sure you want to clear the entire level?", true, new LevelEditorDialogs.ModalResponse(DoClearLevel), null);
			AudioManager.Singleton.Play(positiveClick);
		}
		else if(action == "SubmitLevel") {
			LevelEditorDialogs.singleton.ShowSubmitDialog = true;
			AudioManager.Singleton.Play(positiveClick);
		}
		else if(action == "SettingsAndSubmission") {
			// Opens the same settings-and-submission form as "SubmitLevel".
			LevelEditorDialogs.singleton.ShowSubmitDialog = true;
			AudioManager.Singleton.Play(positiveClick);
		}
		else if(action == "EndPlayMode") {
			LevelEditor.singleton.ChangeLevelEditorMode(true);
			AudioManager.Singleton.Play(positiveClick);
		}
		else if(action == "pause") {
			BackToMenu();
		}
		else if(action == "ListArrowRight") {
			// ScrollItemList reports whether the list moved, so pressing at either end plays
			// negativeClick.
			bool didScroll = TabManager.singleton.ScrollItemList(1);
			AudioManager.Singleton.Play(didScroll ? positiveClick : negativeClick);
		}
		else if(action == "ListArrowLeft") {
			bool didScroll = TabManager.singleton.ScrollItemList(-1);
			AudioManager.Singleton.Play(didScroll ? positiveClick : negativeClick);
		}
		else if(action == "Help") {
			LevelEditorGUIController.singleton.ToggleHelpScreen();
			AudioManager.Singleton.Play(positiveClick);
		}
		else if(action == "BackToMainMenu")
		{
			BackToMenu();
		}
	}
	
	private void DoClearLevel() {
		LevelEditor.singleton.ClearLevel();
	}
	
	/// <summary>
	/// Plays the click, then loads the main menu scene in place of the current scenes.
	/// </summary>
	private void BackToMenu()
	{
		AudioManager.Singleton.Play(positiveClick);
		Application.LoadLevel(LevelNames.mainMenu);
	}
}

/*
 * Moves the level editor's HUD in and out with edit mode. Entering slides the top bar and side bar
 * to the x components of their offscreen vectors and plays the game HUD hide clip; leaving uses
 * the y components and the show clip. Initialize finds the HUD camera and bottom HUD by path and
 * enables input. It must run before the first mode change, because the handler plays
 * gameHUDAnimation. The class also shows a timed speech bubble and lets dialogs switch editor
 * input off and on.
 */
using UnityEngine;
using System.Collections;

public class LevelEditorGUIController : GUIController {
	
	public TextMesh bubbleText;
	public GameObject bubbleGroup;
	public GameObject instructionsPlane;
	public GameObject levelEditorTopBar;
	public GameObject levelEditorSideBar;
	public Vector2 levelEditorTopBarOffscreenPos;
	public Vector2 levelEditorSideBarOffscreenPos;
	private Animation gameHUDAnimation;
	public AnimationClip gameHUDHideClip;
	public AnimationClip gameHUDShowClip;
	
	public static LevelEditorGUIController singleton;
	
	private void Awake() {
		singleton = this;
	}
	
	// Use this for initialization
	private void Start() {		
		// Input stays off until Initialize has found the HUD camera.
		inputEnabled = false;
		
		LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;		
	}
	
	public void Initialize() {
		cam = GameObject.Find("HUD/HUDCamera").GetComponent<Camera>();
		gameHUDAnimation = GameObject.Find("HUD/BottomHUD").GetComponent<Animation>();
		inputEnabled = true;
		Init();
	}
	
	void HandleLevelEditorModeChanged (bool editModeEntered)
	{
		enabled = editModeEntered;
		
		if(editModeEntered) { 
			iTween.MoveTo(levelEditorTopBar, iTween.Hash("y", levelEditorTopBarOffscreenPos.x, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutBack));
		}
		else {
			iTween.MoveTo(levelEditorTopBar, iTween.Hash("y", levelEditorTopBarOffscreenPos.y, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutBack));
		}
		
		if(editModeEntered) {
			iTween.MoveTo(levelEditorSideBar, iTween.Hash("z", levelEditorSideBarOffscreenPos.x, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutBack));
		}
		else {
			iTween.MoveTo(levelEditorSideBar, iTween.Hash("z", levelEditorSideBarOffscreenPos.y, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutBack));
		}
		gameHUDAnimation.Play(editModeEntered ? gameHUDHideClip.name : gameHUDShowClip.name);
	}
	
	private void OnDestroy() {
		if(Utilities.IsLevelEditor  && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}
	
	/// <summary>
	/// Opens the help page in the system browser.
	/// </summary>
	public void ToggleHelpScreen() {
		Application.OpenURL("http://gamesite.example/uploads/levelEditorHelp/");
	}
	
	/// <summary>
	/// Coroutine to run with StartCoroutine: the bubble springs to y -6.7 over 0.8 seconds, stays
	/// for 4 seconds, then slides back to -10.
	/// </summary>
	public IEnumerator SayQuote(string quote) {
		bubbleText.text = quote;
		iTween.MoveTo(bubbleGroup, iTween.Hash("y", -6.7f, "time", 0.8f, "easetype", iTween.EaseType.spring));
		yield return new WaitForSeconds(4);
		iTween.MoveTo(bubbleGroup, iTween.Hash("y", -10, "time", 0.5f, "easetype", iTween.EaseType.easeInOutSine));
	}
	
	/// <summary>
	/// Stops running tweens before sending the bubble back; a running SayQuote coroutine still
	/// issues its own return move when its wait ends.
	/// </summary>
	public void StopQuote() {
		iTween.Stop(bubbleGroup);
		iTween.MoveTo(bubbleGroup, iTween.Hash("y", -10, "time", 0.5f, "easetype", iTween.EaseType.easeInOutSine));
	}
	
	/// <summary>
	/// Turns off both the editor and this controller, so an open dialog freezes editing.
	/// </summary>
	public void ToggleLevelEditorFunctions(bool enable) {
		LevelEditor.singleton.enabled = enable;
		enabled = enable;
	}
}

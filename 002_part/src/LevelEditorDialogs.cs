/*
 * Draws the editor's immediate-mode dialogs, each shown while its Show flag is set: a message or
 * confirm box, a settings-and-submission form, a spinning progress box, a box showing a text
 * string, and a level style picker. Setting a flag through its property also turns input off or on
 * in whichever scene is loaded, via EnableInput, so an open dialog blocks the editor or menu
 * beneath it. One instance survives scene loads, and later copies destroy themselves. Callers open
 * dialogs with the Enable methods, which store labels and delegates that the OnGUI buttons call
 * back. Update only advances the spinner angle.
 */
using UnityEngine;

public class LevelEditorDialogs : MonoBehaviour {
	
	public static string defaultModalDialogLabel = "Attention!";
	
	private string modalDialogText = string.Empty;
	private string modalDialogLabel = string.Empty;
	public GUIStyle dialogStyle;
	private bool modalChoice;
	private ModalResponse modalSuccessMethod;
	private ModalResponse modalDismissMethod;
	
	private bool showModalDialog = false;
	private bool showURLDialog = false;
	private bool showSubmitDialog = false;
	private bool showProgressDialog = false;
	private bool showLevelStyleDialog = false;
	
	public AudioClip clickSound;
	
	public Texture2D desertPreview;
	public Texture2D undergroundPreview;
	public Texture2D forestPreview;

	private Vector2 modalDialogSize = new Vector2(270, 170);
	private string levelName = string.Empty;
	private string levelDescription = string.Empty;
	private Vector2 submitDialogSize = new Vector2(400, 260);
	private Vector2 URLDialogSize = new Vector2(330, 250);
	private Vector2 levelStyleDialogSize = new Vector2(505, 220);
	private Vector2 progressDialogSize = new Vector2(140, 110);
	
	private ModalResponse progressDismissMethod;
	private string progressDialogLabel = string.Empty;
	private float rotationValue = 0;
	private float rotationSpeed = 90;
	
	public Texture2D spinnerTexture;
	
	private string URLText = string.Empty;
	private string URLDialogMessage = string.Empty;

	public delegate void ModalResponse();

	public static LevelEditorDialogs singleton;
	
	public bool ShowModalDialog {
		// Closing the modal re-enables input only when no other dialog is open, because the modal
		// can sit over another dialog such as the submit form; the other properties switch input
		// unconditionally.
		get { return showModalDialog; }
		set {
			if(value) {
				EnableInput(false);
			}
			else if(!ShowURLDialog && !ShowSubmitDialog && !ShowProgressDialog && !ShowLevelStyleDialog) {
				EnableInput(true);
			}
			showModalDialog = value; 
		}
	}

	public bool ShowURLDialog {
		get { return showURLDialog; }
		set {
			EnableInput(!value);
			showURLDialog = value; 
		}
	}
	
	public bool ShowSubmitDialog {
		get { return showSubmitDialog; }
		set {
			if(value) {
				// Opening the form reloads both fields from the selected level, dropping edits
				// left over from a cancelled earlier opening.
				levelName = PrimaryController.Singleton.selectedLevel.Name;
				levelDescription = PrimaryController.Singleton.selectedLevel.ShortDescription;
			}
			EnableInput(!value);
			showSubmitDialog = value;
		}
	}
	
	public bool ShowProgressDialog {
		get { return showProgressDialog; }
		set {
			EnableInput(!value);
			showProgressDialog = value; 
		}
	}
	public bool ShowLevelStyleDialog {
		get { return showLevelStyleDialog; }
		set {
			EnableInput(!value);
			showLevelStyleDialog = value; 
		}
	}

	// Use this for initialization
	private void Awake () {
		// The first instance becomes the persistent singleton; a copy arriving with a later scene
		// removes its whole GameObject.
		if(singleton == null) {
			singleton = this;
			DontDestroyOnLoad(gameObject);
		}
		else if(singleton != this) {
			Destroy(gameObject);
			return;
		}
	}
	
	// Use this for initialization
	private void Start () {
		// In the web player, once per player, sends a browser-side script; the preference is set
		// right after, so the script is not sent again whatever it does.
		if(Application.isWebPlayer && PlayerPrefs.GetInt(PrefKeys.safariWarning) == 0) {
			Application.ExternalEval(
				"var ua = navigator.userAgent.toLowerCase(); " +
				"if ( (ua.indexOf( 'chrome' ) != -1 ||  ua.indexOf( 'firefox' ) != -1) && " +
				"(navigator.platform.toLowerCase() == 'macintel' || navigator.platform.toLowerCase() == 'mac' )) { " +
				"kongregateUnitySupport.getUnityObject().SendMessage('Backend', 'WarnAboutSafari', ''); " +
				"}"
			);
			PlayerPrefs.SetInt(PrefKeys.safariWarning, 1);
		}
	}
	
	// Update is called once per frame
	private void Update () {
		
		if(ShowProgressDialog) {
			// Spinner turns 90 degrees per second and wraps to stay within 0..360: 359 plus 3
			// becomes 2.
			rotationValue += rotationSpeed * Time.deltaTime;
			if(rotationValue > 360) {
				rotationValue -= 360;
			}
		}

	}
	
	private void OnGUI()
	{
		// The submit form is drawn before the modal, so a validation message opened from it
		// appears on top.
		if(ShowSubmitDialog) {
			SubmitDialogGUI();
		}
			
		if(ShowModalDialog) {
			ModalDialogGUI();
		}
		
		if(ShowProgressDialog) {
			ProgressDialogGUI();
		}
			
		if(ShowURLDialog) {
			URLDialogGUI();
		}
		
		if(ShowLevelStyleDialog) {
			LevelStyleDialogGUI();
		}
		
		// Forces the cursor visible while any of these four dialogs is open.
		if(ShowModalDialog || ShowURLDialog || ShowSubmitDialog || ShowProgressDialog) {
			Screen.showCursor = true;
		}
	}
	
	private void SubmitDialogGUI() {
		// Greys out the form's controls while a modal is up, so only the modal responds.
		GUI.enabled = !ShowModalDialog;
		// Centres the group: on a 1024x768 screen the 400x260 form starts at (312, 254).
		GUI.BeginGroup(new Rect(Screen.width / 2 - submitDialogSize.x / 2, Screen.height / 2 - submitDialogSize.y / 2, submitDialogSize.x, submitDialogSize.y));
		GUI.Box(new Rect(0, 0, submitDialogSize.x ,submitDialogSize.y), string.Empty, dialogStyle);
		GUI.Label(new Rect(20, 10, 200, 20), "Settings & Submission");
		GUI.Label(new Rect(20, 40, 200, 20), "Level Name");
		// The name can be edited only for unsubmitted levels; otherwise the stored name is shown
		// read-only.
		if(PrimaryController.Singleton.selectedLevel.Status == LevelObject.StatusType.Unsubmitted) {
			levelName = GUI.TextArea(new Rect(140, 40, 246, 20), levelName);
		}
		else {
			GUI.Label(new Rect(140, 40, 246, 20), PrimaryController.Singleton.selectedLevel.Name);
		}
		GUI.Label(new Rect(20, 70, 200, 20), "Level Description");
		levelDescription = GUI.TextArea(new Rect(140, 70, 246, 20), levelDescription);
		if(GUI.Button(new Rect(30, 180, 80, 30), "Cancel")) {
			CancelSubmitLevel();
		}
		if(GUI.Button(new Rect(140, 180, 80, 30), "Save")) {
			SaveLevelSettings();
		}
		GUI.EndGroup();
	}
	
	private void ModalDialogGUI() {
		GUI.enabled = true;
		GUI.BeginGroup(new Rect(Screen.width / 2 - modalDialogSize.x / 2, Screen.height / 2 - modalDialogSize.y / 2, modalDialogSize.x, modalDialogSize.y));
		GUI.Box(new Rect(0, 0, modalDialogSize.x ,modalDialogSize.y), string.Empty, dialogStyle);
		GUI.Label(new Rect(105, 10, 100, 20), modalDialogLabel);
		GUI.Label(new Rect(40, 45, modalDialogSize.x - 80, 90), modalDialogText);

		// In choice mode the chosen delegate runs before the modal closes. Without a choice, a
		// single OK only dismisses and calls no delegate.
		if(modalChoice) {
			if(GUI.Button(new Rect(40, 120, 80, 30), "Cancel")) {
				if(modalDismissMethod != null) {
					modalDismissMethod();
				}
				DismissModal();
			}
			if(GUI.Button(new Rect(150, 120, 80, 30), "OK")) {
				if(modalSuccessMethod != null) {
					modalSuccessMethod();
				}
				DismissModal();
			}
		}
		else if(GUI.Button(new Rect(95, 120, 80, 30), "OK")) {
			DismissModal();
		}
		GUI.EndGroup();
	}
	
	private void ProgressDialogGUI() {
		GUI.enabled = true;
		GUI.BeginGroup(new Rect(Screen.width / 2 - progressDialogSize.x / 2, Screen.height / 2 - progressDialogSize.y / 2, progressDialogSize.x, progressDialogSize.y));
		GUI.Box(new Rect(0, 0, progressDialogSize.x ,progressDialogSize.y), string.Empty, dialogStyle);
		GUI.Label(new Rect(20, 10, 120, 25), progressDialogLabel);
		
		// Saves and restores the GUI matrix so only the spinner rotates; the pivot (70, 46) is the
		// centre of the 32-pixel texture placed at (54, 30).
		Matrix4x4 matrixBackup = GUI.matrix;
		GUIUtility.RotateAroundPivot(rotationValue, new Vector2(70, 46));
		GUI.DrawTexture(new Rect(54, 30, 32, 32), spinnerTexture, ScaleMode.StretchToFill, true, 1.0F);
		GUI.matrix = matrixBackup;
		
		if(GUI.Button(new Rect(20, 70, 100, 25), "Cancel")) {
			// Cancel only invokes the stored delegate; the dialog stays up until something sets
			// ShowProgressDialog to false.
			progressDismissMethod();
		}
		GUI.EndGroup();
	}
	
	private void URLDialogGUI() {
		GUI.enabled = true;
		GUI.BeginGroup(new Rect(Screen.width / 2 - URLDialogSize.x / 2, Screen.height / 2 - URLDialogSize.y / 2, URLDialogSize.x, URLDialogSize.y));
		GUI.Box(new Rect(0, 0, URLDialogSize.x ,URLDialogSize.y), string.Empty, dialogStyle);
		GUI.Label(new Rect(130, 10, 100, 20), "Attention!");
		// The TextArea's return value is not stored, so any typing is undone next frame and
		// URLText stays as set.
		GUI.TextArea(new Rect(40, 130, 250, 50), URLText);
		GUI.Label(new Rect(30, 45, URLDialogSize.x - 60, 120), URLDialogMessage);

		if(GUI.Button(new Rect(120, 200, 80, 30), "OK")) {
			ShowURLDialog = false;
		}
		GUI.EndGroup();
	}
	
	private void LevelStyleDialogGUI() {
		
		GUI.enabled = true;
		GUI.BeginGroup(new Rect(Screen.width / 2 - levelStyleDialogSize.x / 2, Screen.height / 2 - levelStyleDialogSize.y / 2, levelStyleDialogSize.x, levelStyleDialogSize.y));
		GUI.Box(new Rect(0, 0, levelStyleDialogSize.x ,levelStyleDialogSize.y), string.Empty, dialogStyle);
		GUI.Label(new Rect(185, 10, levelStyleDialogSize.x - 60, 90), "Choose your level style");	
		GUI.Label(new Rect(70, 165, levelStyleDialogSize.x - 60, 90), "Desert");
		GUI.Label(new Rect(215, 165, levelStyleDialogSize.x - 60, 90), "Underground");
		GUI.Label(new Rect(390, 165, levelStyleDialogSize.x - 60, 90), "Forest");
		
		// Choices are only recorded inside the group and acted on after EndGroup, which hides the
		// dialog and creates a level from the matching source name.
		bool chooseDesert = false;
		if(GUI.Button(new Rect(30, 35, 128, 128), desertPreview)) {
			chooseDesert = true;
			AudioManager.Singleton.Play(clickSound);
		}
		bool chooseUnderground = false;
		if(GUI.Button(new Rect(188, 35, 128, 128), undergroundPreview)) {
			chooseUnderground = true;
			AudioManager.Singleton.Play(clickSound);
		}
		bool chooseForest = false;
		if(GUI.Button(new Rect(345, 35, 128, 128), forestPreview)) {
			chooseForest = true;
			AudioManager.Singleton.Play(clickSound);
		}

		if(GUI.Button(new Rect(220, 190, 64, 24), "Cancel")) {
			ShowLevelStyleDialog = false;
		}
		GUI.EndGroup();
		
		if(chooseDesert) {
			ShowLevelStyleDialog = false;
			LevelSelect.singleton.CreateNewLevelFromSource("DesertSource");
		}
		else if(chooseUnderground) {
			ShowLevelStyleDialog = false;
			LevelSelect.singleton.CreateNewLevelFromSource("UndergroundSource");
		}
		else if(chooseForest) {
			ShowLevelStyleDialog = false;
			LevelSelect.singleton.CreateNewLevelFromSource("ForestSource");
		}
		
	}
	
	private void CancelEditSettings() {		
		AudioManager.Singleton.Play(clickSound);
	}
	
	/// <summary>
	/// For unsubmitted levels the name must pass InputValidator and be unused by both user and game
	/// levels; a failure opens a modal over the form and leaves it open. The description is always
	/// stored, then the level is saved and the form closed.
	/// </summary>
	private void SaveLevelSettings () {
		
		if(PrimaryController.Singleton.selectedLevel.Status == LevelObject.StatusType.Unsubmitted) {
			if(!InputValidator.IsLevelNameValid(levelName)) {
				EnableModalDialog(defaultModalDialogLabel, "Level name should not be empty and shouldn't start with 'level'.");
				return;
			}
						
			if(PrimaryController.Singleton.UserLevelsContainName(levelName) || LevelSelect.singleton.GameLevelsContainName(levelName)) {
				EnableModalDialog(defaultModalDialogLabel, "A level by the name " + levelName + " already exists.");
				return;
			}
			
			PrimaryController.Singleton.EditName = levelName;
		}
		
		PrimaryController.Singleton.EditShortDescription = levelDescription;
		LevelEditor.singleton.SaveLevel();
		CancelSubmitLevel();
	}
	
	private void DismissModal() {
		ShowModalDialog = false;
		AudioManager.Singleton.Play(clickSound);
	}
	
	private void CancelSubmitLevel() {
		ShowSubmitDialog = false;
		AudioManager.Singleton.Play(clickSound);
	}
	
	private void CancelProgressDialog() {
		ShowProgressDialog = false;
		AudioManager.Singleton.Play(clickSound);
	}
	
	public void EnableProgressDialog(string dialogLabel, ModalResponse dismissDelegate) {
		progressDialogLabel = dialogLabel;
		progressDismissMethod = dismissDelegate;
		ShowProgressDialog = true;
	}

	public void EnableModalDialog(string dialogLabel, string dialogText) {
		EnableModalDialog(dialogLabel, dialogText, false, null, null);
	}
	
	public void EnableModalDialog(string dialogLabel, string dialogText, bool choice) {
		EnableModalDialog(dialogLabel, dialogText, choice, null, null);
	}

	/// <summary>
	/// Opening a modal replaces the choice mode and both callbacks of any modal already showing.
	/// </summary>
	public void EnableModalDialog(string dialogLabel, string dialogText, bool choice, ModalResponse successDelegate, ModalResponse dismissDelegate) {
		modalChoice = choice;
		modalSuccessMethod = successDelegate;
		modalDismissMethod = dismissDelegate;
		ShowModalDialog = true;
		modalDialogText = dialogText;
		modalDialogLabel = dialogLabel;
	}
	
	public void EnableURLDialog(string _URLText, string _URLDialogMessage) {
		ShowURLDialog = true;
		URLText = _URLText;
		URLDialogMessage = _URLDialogMessage;
	}
	
	/// <summary>
	/// Its string parameter matches the SendMessage call made by the script sent in Start.
	/// </summary>
	private void WarnAboutSafari(string inString) {
		EnableModalDialog(defaultModalDialogLabel, "Mac users should play this game in Safari for best performance.");
	}
	
	/// <summary>
	/// Chooses what to lock by the loaded scene's name; in any other scene it does nothing.
	/// </summary>
	private void EnableInput(bool enable) {
		if(Application.loadedLevelName == LevelNames.levelEditor) {
			LevelEditorGUIController.singleton.ToggleLevelEditorFunctions(enable);
		}
		else if(Application.loadedLevelName == LevelNames.mainMenu) {
			MenuGUIController.singleton.InputEnabled = enable;
			LevelSelect.singleton.ToggleLevelList(enable);
		}
		else if(Application.loadedLevelName == LevelNames.game) {
			GameGUIController.singleton.InputEnabled = enable;
			LevelSelect.singleton.ToggleLevelList(enable);
		}
	}
}

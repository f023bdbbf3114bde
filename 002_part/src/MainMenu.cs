/*
 * Runs the main menu scene: it turns button action strings into screen changes, option toggles,
 * level-list calls and scene loads. Awake caches the music source and its starting volume, which
 * FadeMusic later treats as full volume. Start subscribes to the persistent controller's
 * SnuggleEvent and OnDestroy unsubscribes, so the toggle visuals follow that setting while the
 * menu exists. Play and edit run one coroutine sequence (fades, car throw, then load), and the
 * credits coroutine reads a scroll speed that Update sets each frame from input.
 */
using System;
using UnityEngine;
using System.Collections;
public class MainMenu : MenuController
{

	public Renderer musicToggleRenderer;
    public Renderer gameCenterToggleRenderer;
    public GameObject gameCenterWord;
    public Material optionOn;
    public Material optionOff;
    public Material snugglePlushChar;
    public Material smuggleImmigrantChar;
    public Material smuggleWord;
    public Material snuggleWord;
	
    /// <summary>
    /// Set in Awake to the most recently woken menu and never cleared here.
    /// </summary>
    public static MainMenu singleton;
	
	/// <summary>
	/// Units per second that ScrollCredits moves the credits upward; Update rewrites it every
	/// frame.
	/// </summary>
	float scrollSpeed = 1.2f;
	
	/// <summary>
	/// Full music volume, taken from the AudioSource's starting volume; fades go between 0 and this
	/// value.
	/// </summary>
	float musicVolume;
	AudioSource music;
	
	public Transform scrollingCredits;
	public float topHeightScrollingCredits = 0f;
	public AudioClip clickClip;
    public ObtaNoWebDetection bmDetection;
	void Awake() {
		
		MainMenu.singleton = this;
		
		music = audio;
		musicVolume = music.volume;
		
        // The source keeps playing when music is off and is only muted, so ToggleMusic can fade it
        // back in.
        music.volume = (Options.MusicEnabled ? musicVolume : 0);
        musicToggleRenderer.material = (Options.MusicEnabled ? optionOn : optionOff);

        // On Standalone the game-center toggle and its word show the Snuggle/Smuggle choice
        // instead of an on/off state.
        if (Utilities.platform == Platform.Standalone)
        {
            gameCenterToggleRenderer.material = (Options.SnuggleEnabled ? snugglePlushChar : smuggleImmigrantChar);
            gameCenterWord.renderer.material = (Options.SnuggleEnabled ? snuggleWord : smuggleWord);
        }
        else
        {
            gameCenterToggleRenderer.material = (Options.GameCenterEnabled ? optionOn : optionOff);
        }

		
		if(ObtaNoWebDetection.instance != null && ObtaNoWebDetection.iphone != null)
		{
			ObtaNoWebDetection.instance.SendString("Menu");
		}
	}
	void Start(){
        PersistentGameController.singleton.SnuggleEvent += SnuggleSwitchHandler;

        if (Utilities.platform == Platform.WebPlayer)
        {
            // Runs once per web player install: the flag is stored after the prefs are cleared, so
            // later launches skip this.
            bool needsInitialization = (PlayerPrefs.GetInt(PrefKeys.previousPrefsCleared, 0) == 0);
            if (needsInitialization) {
                ClearAllPrefs.ClearPrefs();
                LevelSelect.singleton.ForceReloadBuckets();
                PlayerPrefs.SetInt(PrefKeys.previousPrefsCleared, 1);
            }
        }

		// One-shot flag: it is reset to 0 right after use, so only the next menu load opens on
		// level select.
		if (PlayerPrefs.GetInt(PrefKeys.jumpToLevelSelect) == 1)
        {
			guiCtrl.GoToScreen("levelselect");
			PlayerPrefs.SetInt(PrefKeys.jumpToLevelSelect, 0);
		}

        // Once these objects are destroyed, Unity's overloaded null check makes them compare equal
        // to null, which is why SnuggleSwitchHandler checks them.
        if (!Options.GameCenterAvailable && Utilities.platform != Platform.Standalone)
        {
            Destroy(gameCenterToggleRenderer.gameObject);
            Destroy(gameCenterWord);
        }
	}
	void Update () {
		foreach(Touch t in Input.touches){
			if(t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved){
				scrollSpeed = 9;
			}
			else{
				scrollSpeed = 1.2f;
			}
		}
		
		// This check comes after the touch loop and assigns scrollSpeed on every frame, so its
		// value is the one ScrollCredits reads.
		if(Input.GetMouseButton(0)){
			scrollSpeed = 6f;
		}
		else{
			scrollSpeed = 1.2f;
		}
		
	}

	public override void DoButtonAction (string action)
	{		
        if (action == "credits") {
            guiCtrl.GoToScreen("credits");
			
			// Stopping by name only works because StartCredits starts the coroutine by name; it
			// keeps two scrolls from running together.
			StopCoroutine("ScrollCredits");
			StartCredits();
			
		}
		else if (action == "story")
		{
            if (Options.SnuggleEnabled)
            {
                Application.OpenURL("http://plushride.example");
            }
            else
            {
                Application.OpenURL("http://cargoride.example");
            }
		}
        else if (action == "lorvevellabs")
		{
			Application.OpenURL("http://gamestudio.example");
		}
		else if(action == "legalimmigration")
		{
            guiCtrl.GoToScreen("legalimmigration");
		}
		else if(action == "startgame"){
            guiCtrl.GoToScreen("levelselect");
			
			if(ObtaNoWebDetection.instance != null && ObtaNoWebDetection.iphone != null)
			{
				ObtaNoWebDetection.instance.SendString("LevelSelect");
			}
		}
		else if(action == "gotostart"){
			guiCtrl.GoToScreen("start");
		}
		else if(action == "backtomenu"){
			guiCtrl.GoToScreen("start");
			
			if(ObtaNoWebDetection.instance != null && ObtaNoWebDetection.iphone != null)
			{
				ObtaNoWebDetection.instance.SendString("Menu");
			}
		}
		else if(action == "gotoquit"){
			Application.Quit();
		}
		else if(action == "quit"){
			Application.Quit();
		}
		else if(action == "musicToggle"){
			ToggleMusic();
		}
        else if (action == "gameCenterToggle") {
            if (Utilities.platform == Platform.Standalone)
            {
                PersistentGameController.singleton.FireSnuggleEvent();
            }
            else
            {
			    ToggleGameCenter();
            }
		}
		else if(action == "play"){
			StartCoroutine(PlayLevel());
		}
		else if(action == "edit"){
			StartCoroutine(EditLevel());
		}
		else if(action == "smuggletruck.com"){
			Application.OpenURL("http://" + action);
		}
		else if(action == "lorvevellabs.com"){
			Application.OpenURL("http://" + action);
		}
		else if(action == "unlockbucket")
		{
			// Acts only while the player has zero points, so repeated presses add the 100 points
			// only once.
			if(PlayerPrefs.GetInt(PrefKeys.playerPoints, 0) == 0)
            {
				GameController.AddToPlayerPoints(100);
				LevelSelect.singleton.UnlockBuckets();
				BucketProgressBar.Singleton.Initialize();
				Debug.Log("Unlocked all buckets.");
			}
		}
		else if (action == "resetgame") {
			// iOS platforms get a native alert; all other platforms get the in-game modal dialog.
			if(Utilities.platform == Platform.iPad ||
			   	Utilities.platform == Platform.iPhone ||
			   	Utilities.platform == Platform.iPhoneRetina)
            {
				iPhoneUtilities.Singleton.ShowAlertOfType(iPhoneAlertType.ResetGame);
            }
			else
            {
				ModalDialog.singleton.PopResetDialog(true);
			}
		}
		else if(action.Contains("medal:")){
			// For "medal:12" the index is 6 and the parsed medal index is 12; a non-numeric suffix makes
			// int.Parse throw.
			int index = action.IndexOf(':') + 1;
			int medalIndex = int.Parse(action.Substring(index, (action.Length - index)));
			if (LevelSelect.singleton.ShowMedalData(medalIndex)) {
				AudioManager.Singleton.Play(clickClip);
			}
		}
        else if (action == "selectNothing")
        {
			LevelSelect.singleton.ShowNextMedalData();
		}
        else if (action == "BMIcon")
        {
            // The kept detection: back from a level, this scene's copy (bmDetection) has given way to it.
            ObtaNoWebDetection.instance.BMIconPressed();
        }
        else if (action == "GameLevels")
        {
            LevelSelect.singleton.ShowGameLevels();
        }
        else if (action == "MyLevels")
        {
            LevelSelect.singleton.ShowMyLevels();
        }
        else if (action == "NewLevel")
        {
            LevelSelect.singleton.CreateNewLevel();
        }
        else if (action == "LevelListInput") {
            LevelSelect.singleton.LevelListInput();
        }
        else if (action == "deleteLevel")
        {
            LevelSelect.singleton.DeleteLevel();
        }
	}
	   
	public void ResetGame()
	{
		// Clears prefs first so that reloading the buckets and the progress bar reads the emptied
		// state.
		ClearAllPrefs.ClearPrefs();
		LevelSelect.singleton.ForceReloadBuckets();
		LevelSelect.singleton.FindAndChangeToLevel("Tutorial");
		BucketProgressBar.Singleton.Initialize();
	}
	
	void ToggleMusic()
	{ 
        if (Options.MusicEnabled)
        {
            Options.MusicEnabled = false;
            // Stops a fade already running in the other direction so that two fades don't fight
            // over music.volume.
            StopCoroutine("FadeMusic");
            StartCoroutine("FadeMusic", false);
			
			musicToggleRenderer.material = optionOff;
		}
        else {
            Options.MusicEnabled = true;
            StopCoroutine("FadeMusic");
            StartCoroutine("FadeMusic", true);
			
			musicToggleRenderer.material = optionOn;
		}
	}
	
    void ToggleGameCenter() {
        if (Options.GameCenterAvailable) {
            if (Options.GameCenterEnabled) {
                Options.GameCenterEnabled = false;

                gameCenterToggleRenderer.material = optionOff;
            }
            else {
                Options.GameCenterEnabled = true;

                gameCenterToggleRenderer.material = optionOn;
            }
        }
    }

	/// <summary>
	/// Uses real time, so the fade runs the same whatever the time scale is. With fadeTime 1.5,
	/// alpha is 0.25 after 0.75 s and the loop ends at about 1.47 s, once alpha is within 0.01 of
	/// 0.5.
	/// </summary>
	public IEnumerator FadeToBlack(float fadeTime){
        FadePlane.singleton.Show();
		float startAlpha = 0;
		float targetAlpha = 0.5f;
		float startingTime = Time.realtimeSinceStartup;
		
		while(true){
			// Mathf.Lerp clamps its t to 1, so alpha never goes past targetAlpha even on a late
			// frame.
			float alpha = Mathf.Lerp(startAlpha, targetAlpha, (Time.realtimeSinceStartup-startingTime)/(fadeTime));
			FadePlane.singleton.SetAlpha(alpha);
			LevelSelect.singleton.SetFadeAmount(alpha);
			
			if(Mathf.Abs(targetAlpha - alpha) < 0.01f){
				break;
			}
			
			yield return null;
		}
	}
	
	/// <summary>
	/// The music and screen fades are started without waiting; only the car throw is awaited before
	/// time is resumed and the game scene loads. Input stays disabled from here on.
	/// </summary>
	public IEnumerator PlayLevel(){
		MenuCarLauncher carLauncher = GetComponent<MenuCarLauncher>();
		guiCtrl.InputEnabled = false;
		LevelSelect.singleton.ToggleLevelList (false, true);
		StartCoroutine(FadeMusic(false));
		StartCoroutine(FadeToBlack (1.5f));
		yield return StartCoroutine(carLauncher.Throw());
		TimeScaler.Resume();
		LevelSelect.singleton.LoadLevel(LevelNames.game);
	}
	
	/// <summary>
	/// Same sequence as PlayLevel, except that it loads the level editor scene.
	/// </summary>
	public IEnumerator EditLevel(){
		MenuCarLauncher carLauncher = GetComponent<MenuCarLauncher>();
		guiCtrl.InputEnabled = false;
		LevelSelect.singleton.ToggleLevelList (false, true);
		StartCoroutine(FadeMusic(false));
		StartCoroutine(FadeToBlack (1.5f));
		yield return StartCoroutine(carLauncher.Throw());
		TimeScaler.Resume();
		LevelSelect.singleton.LoadLevel(LevelNames.levelEditor);
	}
	
	/// <summary>
	/// Volume changes by 1 per real second. Fading down from 0.8 takes about 0.8 s, and the end
	/// value is then set exactly.
	/// </summary>
	IEnumerator FadeMusic(bool up){
		float lastTime = Time.realtimeSinceStartup;
		float endVolume = (up ? musicVolume : 0);
		while(true){
			// The step is scaled by real time elapsed since the previous frame, which keeps the
			// fade rate independent of frame rate and time scale.
			music.volume += (up ? 1 : -1) * (Time.realtimeSinceStartup - lastTime);
			lastTime = Time.realtimeSinceStartup;
			if((up && music.volume > musicVolume - 0.01f) || (!up && music.volume < 0.01f)){
				break;
			}
			yield return null;
		}
		music.volume = endVolume;
	}
	
	public void StartCredits(){
		StartCoroutine("ScrollCredits");
	}
	
	IEnumerator ScrollCredits(){
		// Each run restarts the credits at y = -17. At 1.2 units per second they reach a top
		// height of 0 in about 14 s, and at 6 in about 2.8 s.
		Vector3 newP = scrollingCredits.position;
		newP.y = -17;
		scrollingCredits.position = newP;
		
		while(true){
			if(scrollingCredits.position.y < topHeightScrollingCredits){
				Vector3 newPos = scrollingCredits.position;
				// Time.deltaTime is scaled by the time scale, unlike the fades, so the credits
				// stop moving while time is paused.
				newPos.y = newPos.y + (scrollSpeed*Time.deltaTime);
				scrollingCredits.position = newPos;
			}
			else {
				guiCtrl.GoToScreen("start");
				break;
			}
			yield return 0;
		}
	}

    /// <summary>
    /// Re-reads Options.SnuggleEnabled on each event; the null checks cover the objects that Start
    /// may have destroyed.
    /// </summary>
    void SnuggleSwitchHandler() {
        if (gameCenterToggleRenderer != null)
        {
            gameCenterToggleRenderer.material = (Options.SnuggleEnabled ? snugglePlushChar : smuggleImmigrantChar);
        }
        if (gameCenterWord != null)
        {
            gameCenterWord.renderer.material = (Options.SnuggleEnabled ? snuggleWord : smuggleWord);
        }
    }

    void OnDestroy() {
        // The persistent controller may already be destroyed when this object is torn down, for
        // example on application quit.
        if (PersistentGameController.singleton != null)
        {
            PersistentGameController.singleton.SnuggleEvent -= SnuggleSwitchHandler;
        }
    }

}

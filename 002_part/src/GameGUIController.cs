/*
 * Drives the in-game HUD: it shows the caught-immigrant count, spawns pooled floating +1/-1
 * markers, and slides the pause menu, death menu, speech bubble and HUD pieces on and off screen.
 * It also fades a black backdrop in and out. Awake fills the marker pool and records the HUD's
 * on-screen positions. Start then calls Init, which subscribes to the ImmigrantManager singleton's
 * caught and caught-died events, and OnDestroy removes those handlers. Both handlers share the
 * counter text, its pulse animation and the marker pool. ShowPauseMenu and ShowDeathMenu both call
 * HideGUI and HidePauseButton, so the HUD leaves while a menu is up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ObtaNo;

public class GameGUIController : GUIController {
	
	public GameObject bubbleGroup;
	public TextMesh bubbleText;
	
	public TextMesh numCaughtImmigrantsText;
	/// <summary>
	/// Taken from the counter text in Awake, so the text object must carry an Animation.
	/// </summary>
	private Animation numCaughtImmigrantsAnimation;
	
	/// <summary>
	/// A pooled renderer counts as free while it is disabled. Nothing in this class removes
	/// entries, so the pool only grows.
	/// </summary>
	private List<Renderer> immigrantCountFXRenderers;
	public GameObject immigrantCountFXPrefab;
	public int initialFXCount;
	public Material positiveCountMaterial;
	public Material negativeCountMaterial;
	
	/// <summary>
	/// Cached deferred LINQ query: each FirstOrDefault re-scans the current list, so renderers
	/// added after the query was built are seen too.
	/// </summary>
	private IEnumerable<Renderer> freeRendererQuery;
	
	public GUITexture menuBlackBg;
	public GameObject pauseMenu;
	public GameObject carFlipMenu;
	public Vector3 menuHiddenPosition;
	public Vector3 menuVisiblePosition;
	public Vector3 menuHiddenPositioniPhone;
	public Vector3 menuVisiblePositioniPhone;
	public float menuMoveTime;
	
	public GameObject bottomHUD;
	public Transform pauseParentT;
	/// <summary>
	/// The offscreen positions are fixed local coordinates; the onscreen ones are captured from the
	/// scene in Awake.
	/// </summary>
	private Vector3 bottomHUDOffscreenPosition = new Vector3(108,-12,0);
	private Vector3 bottomHUDOnscreenPosition;
	private Vector3 pauseButtonOffscreenPosition = new Vector3(109,-12,11);
	private Vector3 pauseButtonOnscreenPosition;
	
	public static GameGUIController singleton;
	
	/// <summary>
	/// Hands back the first disabled pooled renderer, or instantiates a new marker when every
	/// pooled one is still enabled.
	/// </summary>
	private Renderer NextFreeFXRenderer {
		get {
			if(freeRendererQuery == null) {
				freeRendererQuery = immigrantCountFXRenderers.Where(item => !item.enabled);
			}
			
			Renderer renderer = freeRendererQuery.FirstOrDefault();
			if(renderer == null) {
				renderer = CreateImmigrantCountFX();
			}
			
			return renderer;
		}
	}
	
	private void Awake() {
		singleton = this;
		numCaughtImmigrantsAnimation = numCaughtImmigrantsText.animation;
		// Only the capacity; the loop below fills the list through CreateImmigrantCountFX. With an
		// initialFXCount of 0 the pool starts empty and markers are made on demand.
		immigrantCountFXRenderers = new List<Renderer>(initialFXCount);
		for(int i = 0; i < initialFXCount; i++) {
			CreateImmigrantCountFX();
		}
		// These captured positions are what HideGUI(false) and HidePauseButton(false) restore, so
		// this must run before either is called.
		bottomHUDOnscreenPosition = bottomHUD.transform.localPosition;
		pauseButtonOnscreenPosition = pauseParentT.localPosition;
	}
	
	private void Start() {
		Init();
		if (Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}
	
	void HandleLevelEditorModeChanged (bool editModeEntered)
	{
		// The whole component is switched off while the level editor is in edit mode and back on
		// when edit mode is left.
		this.enabled = !editModeEntered;
	}
	
	private void OnDestroy() {
		// The singletons are checked for null because they may already be gone while the scene is
		// torn down.
		if (Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
		if (ImmigrantManager.Singleton != null) {
			ImmigrantManager.Singleton.ImmigrantCaughtEvent -= ImmigrantCaught;
			ImmigrantManager.Singleton.CaughtImmigrantDiedEvent -= CaughtImmigrantDied;
		}
	}
	
	protected override void Init() {
		base.Init();
		
		LevelSelect.singleton.ToggleLevelList(false, false);
		
		// Pairs with the removals in OnDestroy, so handlers do not outlive this object.
		ImmigrantManager.Singleton.ImmigrantCaughtEvent += ImmigrantCaught;
		ImmigrantManager.Singleton.CaughtImmigrantDiedEvent += CaughtImmigrantDied;
	}
	
	public void HideGUI(bool hide){
		if(hide){
			bottomHUD.transform.localPosition = bottomHUDOffscreenPosition;
		}else{
			bottomHUD.transform.localPosition = bottomHUDOnscreenPosition;
		}
	}
	
	public void HidePauseButton(bool hide){
		if(hide){
			pauseParentT.localPosition = pauseButtonOffscreenPosition;
		}else{
			pauseParentT.localPosition = pauseButtonOnscreenPosition;
		}
	}
	
	public void SayQuote(string quote)
	{
		if(bubbleGroup == null)
		{
			return;
		}
		
		bubbleText.text = quote;
		// Both tweens start at once. The first springs the bubble to local y 0 over 0.8 s. The
		// second waits 3 s from the call and then drops the bubble to y -2 over 0.5 s, so a quote
		// sits fully up for about 2.2 s.
		iTween.MoveTo(bubbleGroup, iTween.Hash("y", 0f, "islocal", true, "time", 0.8f, "easetype", iTween.EaseType.spring));
		iTween.MoveTo(bubbleGroup, iTween.Hash("delay",3, "y", -2f, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInOutSine));
	}
	
	private Renderer CreateImmigrantCountFX() {
		var fx = Instantiate(immigrantCountFXPrefab) as GameObject;
		Renderer renderer = fx.renderer;
		immigrantCountFXRenderers.Add(renderer);
		return renderer;
	}
	
	private void ImmigrantCaught(Immigrant immigrant, bool immigrantAlreadyCaught) {
		// A repeat catch of an immigrant already in the caught list changes nothing in the HUD.
		if(immigrantAlreadyCaught) {
			return;
		}
		
		// The count text is refreshed even when game events are off; only the pulse and the marker
		// are skipped then.
		numCaughtImmigrantsText.text = ImmigrantManager.Singleton.CaughtImmigrantCount.ToString();
		
		if(!GameController.singleton.gameEventsEnabled) {
			return;
		}
		
		// Catches within the first 0.1 s after load update the number but play no pulse or marker.
		if(Time.timeSinceLevelLoad < .1f) {
			return;
		}
		
		// Stopping first restarts the pulse from its beginning when catches arrive in quick
		// succession.
		if(numCaughtImmigrantsAnimation.isPlaying) {
			numCaughtImmigrantsAnimation.Stop();
		}
		numCaughtImmigrantsAnimation.Play();
		
		Renderer fx = NextFreeFXRenderer;
		// A reused marker has its material and text overwritten, so one pool serves both +1 and
		// -1.
		fx.material = positiveCountMaterial;
		fx.GetComponent<TextMesh>().text = "+1";
		fx.animation.Play();
	}
	
	private void CaughtImmigrantDied(Immigrant immigrant) {
		// Unlike ImmigrantCaught, there is no 0.1 s after-load guard here.
		numCaughtImmigrantsText.text = ImmigrantManager.Singleton.CaughtImmigrantCount.ToString();
		
		if(!GameController.singleton.gameEventsEnabled) {
			return;
		}
		
		if(numCaughtImmigrantsAnimation.isPlaying) {
			numCaughtImmigrantsAnimation.Stop();
		}
		numCaughtImmigrantsAnimation.Play();
		
		Renderer fx = NextFreeFXRenderer;
		fx.material = negativeCountMaterial;
		fx.GetComponent<TextMesh>().text = "-1";
		fx.animation.Play();
	}
	
	/// <summary>
	/// When up is true, the menu slides to its visible position and the HUD and pause button hide;
	/// false reverses this. iPhone and iPhoneRetina use their own position pair. The tween ignores
	/// time scale, so it still moves while the game is frozen.
	/// </summary>
	public void ShowPauseMenu(bool up){
		Vector3 upPos;
		if(Utilities.platform == Platform.iPhone || Utilities.platform == Platform.iPhoneRetina) {
			upPos = up ? menuVisiblePositioniPhone : menuHiddenPositioniPhone;
		} else {
			upPos = up ? menuVisiblePosition : menuHiddenPosition;
		}
		iTween.MoveTo(pauseMenu, iTween.Hash("position", upPos, "time", menuMoveTime, "ignoretimescale", true));
		HideGUI(up);
		HidePauseButton(up);
	}
	
	/// <summary>
	/// Same movement as ShowPauseMenu, applied to the car-flip menu.
	/// </summary>
	public void ShowDeathMenu(bool up){
		Vector3 upPos;
		if(Utilities.platform == Platform.iPhone || Utilities.platform == Platform.iPhoneRetina) {
			upPos = up ? menuVisiblePositioniPhone : menuHiddenPositioniPhone;
		} else {
			upPos = up ? menuVisiblePosition : menuHiddenPosition;
		}
		iTween.MoveTo(carFlipMenu, iTween.Hash("position", upPos, "time", menuMoveTime, "ignoretimescale", true));
		HideGUI(up);
		HidePauseButton(up);
		if(Utilities.IsGameLevel && ObtaNoWebDetection.instance != null && ObtaNoWebDetection.iphone != null){
			ObtaNoWebDetection.instance.SendString("Death");	
		}
	}
	
	public void FadeBlack(bool fadeIn){
		//Black Fade to Pause Menu
		
		Rect insets = menuBlackBg.pixelInset;
		// One pixel larger than the screen and offset by minus half the screen, the inset covers
		// it all. For example, at 1024x768 it becomes x -512, y -384, width 1025, height 769.
		insets.width = Screen.width+1;
		insets.height = Screen.height+1;
		insets.x = -Screen.width /2;
		insets.y = -Screen.height /2;
			
		//Fixes black bg to cover horizontal size on Low quality graphics option
		menuBlackBg.pixelInset = insets;
		
		if(fadeIn){
			menuBlackBg.enabled = true;
			// Fades to 0.35 alpha over 0.2 s, ignoring time scale so it runs while paused.
			iTween.FadeTo(menuBlackBg.gameObject, iTween.Hash("alpha", 0.35f, "time", 0.2f, "ignoretimescale", true));
		}else{
			iTween.FadeTo(menuBlackBg.gameObject, iTween.Hash("alpha", 0f, "time", 0.2f, "ignoretimescale", true));
			// The texture is disabled only after the same 0.2 s the fade-out takes; disabling it
			// at once would cut the fade short.
			StartCoroutine(Utilities.DelayedToggleGUITexture(menuBlackBg, false, 0.2f));
		}
	}
}

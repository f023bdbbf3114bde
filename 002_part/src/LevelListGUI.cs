/*
 * Draws a scrollable list of level buttons, grouped under bucket headers, with immediate-mode GUI
 * inside a window rect chosen per platform in Awake. Update turns mouse drags inside that window
 * into scrollPosition changes and starts InertialScroll on release. OnGUI lays rows out top to
 * bottom, skips rows outside the view, and reports clicks to the level select. SetBuckets must run
 * before drawing or scrolling, because it supplies the buckets and the content height. HideGUI and
 * SlideIn move the window out and back, and AnimateUnlockNewLevels reveals a bucket's levels one
 * at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelListGUI : LevelList {
	
	
	public GUISkin optionsSkin;
	[System.Serializable]
	public class LevelListGUISettings {
		public Platform platform;
		public GUIStyle levelStyle;
		public GUIStyle selectedLevelStyle;
		public GUIStyle bucketStyle;
		public Rect windowRect;
		public Vector2 levelSize;
		public Vector2 bucketSize;
		public Vector2 bucketBackgroundOffset;
		public Vector2 levelSeparatorOffset;
		public Vector2 levelSeparatorSize;
		public Vector2 lockIconOffset;
		public Vector2 lockIconSize;
		public Vector2 medalOffset;
		public Vector2 medalSize;
	}
	public LevelListGUISettings[] settings;
	/// <summary>
	/// References the matching array element, so changes made to its windowRect by HideGUI and
	/// SlideIn persist in that element; it stays null if no entry matches the platform.
	/// </summary>
	LevelListGUISettings mySettings;
	
	public Texture2D bucketBackgroundTexture;
	public Texture2D levelSeparatorTexture;
	public Texture2D lockTexture;
	public Texture2D[] medalTextures;
	
	void Awake() {
		useGUILayout = false;
		
		for (int i = 0; i < settings.Length; ++i) {
			if (Utilities.platform == settings[i].platform) {
				mySettings = settings[i];
				break;
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		levelSelect = LevelSelect.singleton;
	}
	
	// Update is called once per frame
	void Update () {
		if (!inputEnabled) {
			scrollPosition = currentScrollPosition;
			return;
		}
		
		// Flips the mouse y so it is measured from the top, matching the GUI coordinates of
		// windowRect.
		Vector2 mousePos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		if (!mySettings.windowRect.Contains(mousePos)) {
			// Back inside, a held button starts a new drag, as a press begun outside does.
			mouseButtonDownObtained = false;
			return;
		}
		
		if (Input.GetMouseButtonDown(0)) {
			scrollVelocity = 0;
			lastPosition = Input.mousePosition.y;
			mouseButtonDownObtained = true;
		}
		else if (Input.GetMouseButton(0)) {
			// A button already held when the mouse enters the window counts as a new press, so no
			// stale delta is applied on the first frame.
			if (!mouseButtonDownObtained) {
				scrollVelocity = 0;
				lastPosition = Input.mousePosition.y;
				mouseButtonDownObtained = true;
			}
			else {
				// Applies the motion measured at the end of the previous frame.
				scrollPosition += deltaPosition;
			}
		}
		else if (Input.GetMouseButtonUp(0)) {
			// The last frame's drag becomes the starting velocity of the glide.
			scrollVelocity = deltaPosition;
			timeTouchPhaseEnded = Time.time;
			StartCoroutine(InertialScroll());
			mouseButtonDownObtained = false;
		}
		
		deltaPosition = Input.mousePosition.y - lastPosition;
		lastPosition = Input.mousePosition.y;
	}
	
	void OnGUI() {
		if (!draw) return;
		if (buckets == null) return;
		
		GUI.skin = optionsSkin;

		GUI.BeginGroup(mySettings.windowRect);
		
		Vector2 windowSize = new Vector2(mySettings.windowRect.width, mySettings.windowRect.height);
		
		// This rect determines the window that the scrolled view renders in.
		// (0,0) on this window is the top left.
		Rect rect = new Rect(0, 0, windowSize.x, windowSize.y);
		
		// This is the area of the scrolling window.
		Rect scrollArea = new Rect(0, 0, mySettings.levelSize.x, totalScrollSize);
		
		float curHeight = 0;
		
		if (inputEnabled) {
			scrollPosition = GUI.BeginScrollView(rect, new Vector2(0, scrollPosition), scrollArea, false, false).y;
		}
		else {
			scrollPosition = currentScrollPosition;
			GUI.BeginScrollView(rect, new Vector2(0, scrollPosition), scrollArea, false, false);
		}

		int rowIdx = 0;
		for (int bucketIdx = 0; bucketIdx < buckets.Count; ++bucketIdx) {
			
			Bucket curBucket = buckets[bucketIdx];
			
			if (curBucket.drawInLevelList) {
				Rect bucketRect = new Rect(0, curHeight, mySettings.bucketSize.x, mySettings.bucketSize.y);
				
				GUI.color = fadedColor;
				GUI.DrawTexture(new Rect(mySettings.bucketBackgroundOffset.x, curHeight + mySettings.bucketBackgroundOffset.y, mySettings.bucketSize.x, mySettings.bucketSize.y),
				                bucketBackgroundTexture, ScaleMode.ScaleToFit, true);
				
				GUI.Label(bucketRect, curBucket.name, mySettings.bucketStyle);
				GUI.color = Color.white;
				
				curHeight += mySettings.bucketSize.y;
			}
			
			for (int levelIdx = 0; levelIdx < curBucket.levelObjects.Count; ++levelIdx) {
				
				LevelObject levelObj = curBucket.levelObjects[levelIdx];
				
				string levelName = Options.SnuggleEnabled ? levelObj.Name : levelObj.Name.Replace("Fuzzy", "Baby");
				
				Rect levelRect = new Rect(0, curHeight, mySettings.levelSize.x, mySettings.levelSize.y);
				// Culls rows that do not overlap the visible band. Example: with a window 300 high
				// and a scroll of 100, a row spanning 380..430 is drawn, but a row spanning
				// 400..450 is not.
				if (levelRect.yMax > scrollPosition && levelRect.yMin < scrollPosition + windowSize.y) {
					bool wasPressed = false;
					// The selected row and locked rows are drawn as buttons, but their presses are
					// ignored; only the last branch sets wasPressed.
					if (rowIdx == selectedRow) {
						GUI.Button(levelRect, levelName, mySettings.selectedLevelStyle);
						DrawLastAchievedMedal(levelObj, levelRect);
					}
					else if (curBucket.locked || curBucket == bucketToAnimate && levelIdx >= levelIdxInAnimatedBucket) {
						// Locked Level.
						GUI.Button(levelRect, "Locked", mySettings.levelStyle);
						GUI.color = fadedColor;
						GUI.DrawTexture(new Rect(mySettings.lockIconOffset.x, levelRect.y + mySettings.lockIconOffset.y, mySettings.lockIconSize.x, mySettings.lockIconSize.y),
						                lockTexture, ScaleMode.ScaleToFit, true);
						GUI.color = Color.white;
					}
					else {
						wasPressed = GUI.Button(levelRect, levelName, mySettings.levelStyle);
						DrawLastAchievedMedal(levelObj, levelRect);
					}
					
					if (wasPressed && inputEnabled) {
						selectedRow = rowIdx;
						levelSelect.ChangeLevel(bucketIdx, levelIdx);
						
						AudioManager.Singleton.Play(clickSound);
					}
				}
				
				GUI.color = fadedColor;
				// A separator goes below each level except the last in its bucket; separators are
				// drawn even for culled rows.
				if (levelIdx != curBucket.levelObjects.Count - 1) {
					GUI.DrawTexture(new Rect(mySettings.levelSeparatorOffset.x, curHeight + mySettings.levelSeparatorOffset.y, mySettings.levelSeparatorSize.x, mySettings.levelSeparatorSize.y),
					                levelSeparatorTexture, ScaleMode.StretchToFill, true);
				}
				GUI.color = Color.white;
				
				curHeight += mySettings.levelSize.y;
				++rowIdx;
			}
		}
		
		GUI.EndScrollView();
		GUI.EndGroup();
	}
	
	private void DrawLastAchievedMedal(LevelObject levelObj, Rect buttonRect) {
		if (Utilities.platform == Platform.iPhone || Utilities.platform == Platform.iPhoneRetina) {
			return;
		}
		
		if (LevelSelect.singleton.IsMyBuckets) {
			return;
		}
		
		if (levelObj.LastAchievedMedalIdx != -1) {
			GUI.color = fadedColor;
			GUI.DrawTexture(new Rect(mySettings.medalOffset.x, buttonRect.y + mySettings.medalOffset.y, mySettings.medalSize.x, mySettings.medalSize.y),
			                medalTextures[levelObj.LastAchievedMedalIdx], ScaleMode.ScaleToFit, true);
			GUI.color = Color.white;
		}
	}
	
	/// <summary>
	/// Walks the same layout as OnGUI until it reaches the target level, where curHeight is that
	/// row's bottom edge. Example: a header 40 high and rows 50 high put the third level of the
	/// first bucket at 140..190. Nothing changes if no level matches.
	/// </summary>
	public override void ScrollToLevel(int bucketIdx, int levelIdx, bool selectLevel, bool playAudio) {
		float curHeight = 0;
		
		int selectedRowIdx = 0;
		for (int bucketI = 0; bucketI < buckets.Count; ++bucketI) {
			Bucket curBucket = buckets[bucketI];
			
			if (curBucket.drawInLevelList) {
				curHeight += mySettings.bucketSize.y;
			}
			
			for (int levelI = 0; levelI < curBucket.levelObjects.Count; ++levelI) {
				curHeight += mySettings.levelSize.y;
				
				if (bucketI == bucketIdx && levelI == levelIdx) {
					if (selectLevel) {
						selectedRow = selectedRowIdx;
					}
					
					// While the list is hidden, the row's top is placed at mid-window, raised to
					// at least 0, and then capped at the content height minus the window height.
					if (!draw) {
						float newScrollPos = Mathf.Max(curHeight - mySettings.levelSize.y - mySettings.windowRect.height * 0.5f, 0);
						newScrollPos = Mathf.Min(newScrollPos, totalScrollSize - mySettings.windowRect.height);
						scrollPosition = newScrollPos;
						currentScrollPosition = scrollPosition;
					}
					else if (curHeight - mySettings.levelSize.y < scrollPosition) {
						float newScrollPos = Mathf.Max(curHeight - mySettings.levelSize.y, 0);
						scrollPosition = Mathf.Min(scrollPosition, newScrollPos);
						currentScrollPosition = scrollPosition;
					}
					else if (curHeight > scrollPosition + mySettings.windowRect.height) {
						float newScrollPos = Mathf.Min(curHeight - mySettings.windowRect.height, totalScrollSize);
						scrollPosition = Mathf.Max(scrollPosition, newScrollPos);
						currentScrollPosition = scrollPosition;
					}
					
					return;
				}
				
				++selectedRowIdx;
			}
		}
	}
	
	/// <summary>
	/// Returns the row's bottom edge in top-down screen coordinates, walking the layout as
	/// ScrollToLevel does, subtracting the scroll offset and adding the window top.
	/// </summary>
	private float GetLevelScreenHeight(int bucketIdx, int levelIdx) {
		float curHeight = 0;
		bool done = false;
		
		for (int bucketI = 0; bucketI < buckets.Count; ++bucketI) {
			Bucket curBucket = buckets[bucketI];
			
			if (curBucket.drawInLevelList) {
				curHeight += mySettings.bucketSize.y;
			}
			
			for (int levelI = 0; levelI < curBucket.levelObjects.Count; ++levelI) {
				curHeight += mySettings.levelSize.y;
				
				if (bucketI == bucketIdx && levelI == levelIdx) {
					curHeight = curHeight - scrollPosition + mySettings.windowRect.y;
					done = true;
				}
				
				if (done) {
					break;
				}
			}
			
			if (done) {
				break;
			}
		}
		
		// A row below the window is first scrolled into view without selecting it, and then
		// measured again.
		if (curHeight > mySettings.windowRect.y + mySettings.windowRect.height) {
			ScrollToLevel(bucketIdx, levelIdx, false, true);
			return GetLevelScreenHeight(bucketIdx, levelIdx);
		}
		
		return curHeight;
	}
	
	private float GetLevelButtonScreenPos() {
		return mySettings.windowRect.x + mySettings.levelSize.x * 0.5f;
	}
	
	IEnumerator InertialScroll () {
		// Each frame lerps the velocity toward 0 by the fraction of inertiaDuration already
		// elapsed, so a frame at 0.5 seconds halves it. At t of 1 or more the velocity is forced
		// to 0, which ends the loop.
		while(!Mathf.Approximately(scrollVelocity, 0)) {
			float t = (Time.time - timeTouchPhaseEnded) / inertiaDuration;
			scrollVelocity = Mathf.Lerp(scrollVelocity, 0, t);
			
			scrollPosition += scrollVelocity * scrollSpeedModifier;

			if(t >= 1)
				scrollVelocity = 0;
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Sums the content height with the same rule as OnGUI: one header per drawn bucket plus one
	/// row per level. This needs mySettings from Awake.
	/// </summary>
	public override void SetBuckets(List<Bucket> _buckets) {
		buckets = _buckets;
		
		totalScrollSize = 0;
		for (int i = 0; i < buckets.Count; ++i) {
			Bucket curBucket = buckets[i];
			
			if (curBucket.drawInLevelList) {
				totalScrollSize += mySettings.bucketSize.y;
			}
			
			totalScrollSize += curBucket.levelObjects.Count * mySettings.levelSize.y;
		}
	}
	
	public override void SnuggleChangeLevelNames() {
	}
	
	public override void ActivateInput() {
	}
	
	public override void RefreshLastMedalAchieved(int selectedBucketIdx, int selectedLevelIdx) {
	}
	
	/// <summary>
	/// Moves the window left by its width plus offset, the same distance that SlideIn moves it
	/// back.
	/// </summary>
	public override void HideGUI(float offset) {
		mySettings.windowRect.x -= mySettings.windowRect.width + offset;
	}
	
	/// <summary>
	/// Moves the window right over one second, with curve mapping elapsed fraction to progress; the
	/// final line sets the exact end in case the last frame fell short.
	/// </summary>
	public override IEnumerator SlideIn(float offset, AnimationCurve curve) {
		Draw = true;
		
		float startX = mySettings.windowRect.x;
		float finalX = startX + mySettings.windowRect.width + offset;
		
		float startTime = Time.time;
		float duration = 1.0f;
		
		while (Time.time - startTime < duration) {
			float percentage = (Time.time - startTime) / duration;
			float point = curve.Evaluate(percentage);
			
			mySettings.windowRect.x = Mathf.Lerp(startX, finalX, point);
			
			yield return null;
		}
		
		mySettings.windowRect.x = finalX;
	}
	
	/// <summary>
	/// Reveals the last unlocked bucket one level at a time with an effect and a sound, and then
	/// enables input; with no such bucket it only enables input.
	/// </summary>
	public override IEnumerator AnimateUnlockNewLevels() {
		Bucket lastUnlockedBucket = levelSelect.GetLastUnlockedBucket();
		if (lastUnlockedBucket == null) {
			InputEnabled = true;
			yield break;
		}
		
		int lastUnlockedBucketIndex = levelSelect.GetLastUnlockedBucketIndex();

		// Until the loop advances, every level in this bucket draws as locked.
		bucketToAnimate = lastUnlockedBucket;
		levelIdxInAnimatedBucket = 0;
		Camera hudCamera = GameObject.Find("/HUD/HUDCamera").GetComponent<Camera>();
		Quaternion rot = unlockFX.transform.rotation;
		
		for (int i = 0; i < lastUnlockedBucket.levelObjects.Count; ++i) {
			levelIdxInAnimatedBucket = i + 1;
			
			float levelScreenHeight = GetLevelScreenHeight(lastUnlockedBucketIndex, i);
			// Converts the top-down GUI height to bottom-up screen y, placing the effect 1% of
			// screen height above the row's bottom edge.
			float yPos = Screen.height - (levelScreenHeight - Screen.height * 0.01f);
			float xPos = GetLevelButtonScreenPos();
			
			Vector3 worldPos = hudCamera.ScreenToWorldPoint(new Vector3(xPos, yPos, 1));
			GameObject.Instantiate(unlockFX, worldPos, rot);
			
			// Pitch rises 0.2 per level: 1.0 for the first level and 1.6 for the fourth.
			AudioManager.Singleton.Play(popSound, false, 1, 1 + i * 0.2f);
			
			yield return new WaitForSeconds(0.25f);
		}
		
		bucketToAnimate = null;
		levelIdxInAnimatedBucket = 0;
		InputEnabled = true;
	}
}

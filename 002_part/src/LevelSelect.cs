/*
 * Runs the level-select screen. It reads the game's level buckets from an XML resource into static
 * lists that outlive this component, and keeps a separate saved bucket and level index for the
 * game list and for the user's own list. Whenever the selection changes it updates the name,
 * medal, best-run, leaderboard and play-button regions. Every selection goes through ChangeLevel,
 * whether it comes from arrow keys, a search by name or a switch between lists, and ChangeLevel
 * raises ChangeLevelEvent and scrolls the child LevelList. Start records each child's on-screen
 * local position before HideDuringGame moves them, so SlideIn and MoveScroller can bring them
 * back. After a run, AnimateNewBestScores compares the stored scores before and after, plays the
 * medal and bucket-progress animations, and unlocks buckets from the saved player points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Awake writes the instance into the static singleton field at the bottom, and Update calls its
/// own methods through that field.
/// </summary>
public class LevelSelect : MonoBehaviour
{
	/// <summary>
	/// ChangeLevel raises this with the name and short description of the level it has just
	/// selected, and only after the indices passed validation.
	/// </summary>
	public delegate void ChangeLevelEventHandler(string levelName, string levelDescription);
	public event ChangeLevelEventHandler ChangeLevelEvent;
	
	public LevelSelect_NextMedalRegion nextMedalRegion;
	public LevelSelect_BestRunRegion bestRunRegion;
	public LevelSelect_TrophyCase trophyCase;
	public GameObject guestAuthorRegion;
	public GameObject lbLevelRegion;
	public TextMesh guestAuthorText;
	public GameObject leaderboardButton;
	public Transform nextMedalT;
	public Renderer blackBarL;
	public Renderer blackBarR;
	
	/// <summary>
	/// Static, so the parsed buckets survive scene loads. Awake parses the XML only when
	/// gameBuckets is null or empty, and ShowMyLevels creates myBuckets lazily as a single bucket.
	/// </summary>
	public static List<Bucket> gameBuckets = null;
	public static List<Bucket> myBuckets = null;
	public static List<Bucket> downloadedBuckets = null;
	/// <summary>
	/// The list currently shown. The Is* properties compare it by reference, so exactly one of them
	/// is true only when it is one of the three static lists.
	/// </summary>
	private List<Bucket> currentBuckets;
	
	public bool IsGameBuckets { get { return currentBuckets == gameBuckets; } }
	public bool IsMyBuckets { get { return currentBuckets == myBuckets; } }
	public bool IsDownloadedBuckets { get { return currentBuckets == downloadedBuckets; } }
	
	/// <summary>
	/// Every assignment goes through the setter below, so the name and description texts are
	/// redrawn even when the value is cleared to null.
	/// </summary>
	private LevelObject selectedLevelObject = null;
	private LevelObject SelectedLevelObject
	{
		get
		{
			return selectedLevelObject;
		}
		set
		{
			selectedLevelObject = value;
			UpdateLevelNameAndDescription();
		}
	}
	
	/// <summary>
	/// The game list and the user list each keep their own selection, so switching with
	/// ShowGameLevels or ShowMyLevels returns to the level picked there before. Other lists have no
	/// saved indices.
	/// </summary>
	private int gameBuckets_SelectedLevelBucketIdx = 0;
	private int gameBuckets_SelectedLevelIdx = 0;
	private int myBuckets_SelectedLevelBucketIdx = 0;
	private int myBuckets_SelectedLevelIdx = 0;
	
	/// <summary>
	/// Routes reads and writes to whichever index pair belongs to currentBuckets. For any other
	/// list it reads 0 and drops writes.
	/// </summary>
	private int SelectedLevelBucketIdx
	{
		get
		{
			if (IsGameBuckets)
				return gameBuckets_SelectedLevelBucketIdx;
			if (IsMyBuckets)
				return myBuckets_SelectedLevelBucketIdx;
			return 0;
		}
		set
		{
			if (IsGameBuckets)
				gameBuckets_SelectedLevelBucketIdx = value;
			else if (IsMyBuckets)
				myBuckets_SelectedLevelBucketIdx = value;
		}
	}
	/// <summary>
	/// Same routing as SelectedLevelBucketIdx, but for the level index inside the selected bucket.
	/// </summary>
	private int SelectedLevelIdx
	{
		get
		{
			if (IsGameBuckets)
				return gameBuckets_SelectedLevelIdx;
			if (IsMyBuckets)
				return myBuckets_SelectedLevelIdx;
			return 0;
		}
		set
		{
			if (IsGameBuckets)
				gameBuckets_SelectedLevelIdx = value;
			else if (IsMyBuckets)
				myBuckets_SelectedLevelIdx = value;
		}
	}

    public string SelectedLevelName
    {
        get
        {
            if (SelectedLevelObject != null)
                return SelectedLevelObject.Name;
            return String.Empty;
        }
    }

	public string SelectedLevelLeaderboardName
	{
		get
		{
			if (SelectedLevelObject != null)
				return SelectedLevelObject.LeaderboardName;
			return String.Empty;
		}
	}

	/// <summary>
	/// Returns false in every case.
	/// </summary>
	public bool IsCustomLevelSelected
	{
		get
		{
			return false;
		}
	}
	
	/// <summary>
	/// Filled by QueryScore, which ChangeLevel calls only for the game list. While the user list is
	/// shown this keeps the last game level's score.
	/// </summary>
	private LevelScore selectedLevelScore;
	
	public Material[] earnedMedalMaterials;
	public Material[] unearnedMedalMaterials;
	public Material visaMedalSnuggle;
	public Material visaMedalUnearnedSnuggle;
	public Material visaMedalOriginal;
	public Material visaMedalUnearnedOriginal;
	public string[] earnedMedalText;
	
	public TextMesh levelNameText;
	public TextMesh levelDescriptionText;
	
	private LevelList levelList;
	
	/// <summary>
	/// Horizontal offset handed to the LevelList when hiding it and sliding it in.
	/// SetPlatformSpecificValues sets it, and it stays 0 on platforms not listed there.
	/// </summary>
	private float scrollerOffset = 0;
	public AnimationCurve scrollerMoveCurve = null;
	
	private Dictionary<string, float> newBestScores;
	
	/// <summary>
	/// Each vec here is an offset that HideDuringGame adds to the transform's local position. In
	/// onScreenPositions each vec is the absolute local position captured in Start.
	/// </summary>
	public VectorTransformPair[] offScreenPositions;
	private VectorTransformPair[] onScreenPositions;
	
	public Renderer playButtonGlowRenderer = null;
	public Animation playButtonGlowAnimation = null;
	public GameObject playLevelButton;
	public GameObject playlevelButtonColliderGO;
	public Material[] playButtonMaterials;
	public Material[] editButtonMaterials;
	
	public GameObject deleteLevelButton;
	public GameObject discardChangesButton;
	public GameObject shareLevelButton;
	public GameObject createNewLevelButton;
	
	public GameObject levelSelectTutorialPrefab = null;
	
	/// <summary>
	/// While true, Update lets the player hold the mouse button to run the medal animations at
	/// triple time scale.
	/// </summary>
	private bool animatingScores = false;
	/// <summary>
	/// Set by BucketProgressAnimation and read later in AnimateNewBestScores. If no medal was
	/// earned that animation is skipped, and the value left by an earlier call is used.
	/// </summary>
	private bool bucketsUnlocked = false;
	
	public AudioClip[] medalAudio;
	
	/// <summary>
	/// Runs before Start. The buckets must be loaded and unlocked here because Start selects a
	/// level through ShowGameLevels.
	/// </summary>
	private void Awake()
    {
        singleton = this;

        if (gameBuckets == null || gameBuckets.Count == 0)
        {
            LoadGameBuckets();
        }

        // Unlocks every bucket whose threshold is at or below the saved player points, so the lock
        // state matches stored progress before anything is drawn.
        UnlockBuckets();
        SetPlatformSpecificValues();
    }

    /*
     * Applies all needed literal changes that happen during the Snuggle Switch.
     */
    public void SnuggleSwitchHandler()
    {
        // Swaps the medal assets first and then redraws the level texts, so the redraw already
        // uses the new state.
        SnuggleSwitchMaterialAndTextures();
        SnuggleSwitchForceReset();
    }

    /*
     * Sets all required medal and text values for the SnuggleSwitch
     */
    public void SnuggleSwitchMaterialAndTextures()
    {
        // Only slot 3 of the medal material arrays changes with the option. earnedMedalText is
        // indexed in step with trophyCase.earnedMedalRenderers in AnimateNewBestScores, so the six
        // entries must stay in that renderer order.
        if (Options.SnuggleEnabled)
        {
            earnedMedalMaterials[3] = visaMedalSnuggle;
            unearnedMedalMaterials[3] = visaMedalUnearnedSnuggle;
            earnedMedalText = new string[] { "Bronze Medal Earned!", "Silver Medal Earned!", "Gold Medal Earned!", "Ark Medal Earned!", "Speed Run Earned!", "Tutorial Medal Earned!" };
        }
        else
        {
            earnedMedalMaterials[3] = visaMedalOriginal;
            unearnedMedalMaterials[3] = visaMedalUnearnedOriginal;
            earnedMedalText = new string[] { "Bronze Medal Earned!", "Silver Medal Earned!", "Gold Medal Earned!", "Visa Card Earned!", "Smuggler's Run Earned!", "Tutorial Medal Earned!" };
        }
    }

    /*
     * Updates the level information based off of the previous SnuggleValues
     */
    public void SnuggleSwitchForceReset()
    {
        // Recomputes the shown name and description, because UpdateLevelNameAndDescription chooses
        // its text substitution from Options.SnuggleEnabled.
        UpdateLevelNameAndDescription();
        levelList.SnuggleChangeLevelNames();
    }

    private void SetPlatformSpecificValues()
    {
        // iPad and Standalone share 45. iPhone uses 21, iPhoneRetina 42 and WebPlayer 35.
        if (Utilities.platform == Platform.iPad || Utilities.platform == Platform.Standalone)
            scrollerOffset = 45f;

        else if (Utilities.platform == Platform.iPhone)
            scrollerOffset = 21f;

        else if (Utilities.platform == Platform.iPhoneRetina)
            scrollerOffset = 42f;
        else if (Utilities.platform == Platform.WebPlayer)
        {
            scrollerOffset = 35f;
        }
    }
	
	private void Start()
    {
		// Without Game Center the leaderboard button is destroyed. ChangeLevel and the later code
		// check it for null before using it.
		if(!Options.GameCenterAvailable)
			Destroy(leaderboardButton);
		
		// OnDestroy removes this subscription, so a destroyed screen never receives the switch.
		PersistentGameController.singleton.SnuggleEvent += SnuggleSwitchHandler;
		
		if (levelList == null)
			levelList = GetComponentInChildren<LevelList>();
		
		// Must come before FindAndChangeToLevel below, because it sets currentBuckets and binds
		// the LevelList to it.
		ShowGameLevels();

        // Captures every direct child's local position while it is still on screen. HideDuringGame
        // may shift these children right afterwards, and SlideIn and MoveScroller use the captured
        // values as targets.
        Transform parentT = transform;
        onScreenPositions = new VectorTransformPair[parentT.childCount];
        for (int i = 0; i < parentT.childCount; ++i)
        {
            Transform childT = parentT.GetChild(i);
            onScreenPositions[i] = new VectorTransformPair(childT.localPosition, childT);
        }

        // In the game scene the list is set to the level being played and then moved off screen
        // until the results animation brings it back.
        if (Utilities.IsGameLevel)
        {
            if (GameController.levelObj != null)
            {
                FindAndChangeToLevel(GameController.levelObj.Name);
            }

            HideDuringGame();
        }
        else if (Utilities.IsMainMenu)
        {
            // LoadLevel saves this name when a game run starts. It is cleared right after it is
            // read, so it reselects the level only once when coming back to the menu.
            string nameOfLastPlayedLevel = PlayerPrefs.GetString(PrefKeys.lastPlayedLevel, string.Empty);
            if (nameOfLastPlayedLevel != string.Empty)
            {
                PlayerPrefs.SetString(PrefKeys.lastPlayedLevel, string.Empty);
                FindAndChangeToLevel(nameOfLastPlayedLevel);
            }
            else
            {
                // With no remembered level the first level of the first bucket is selected.
                ChangeLevel(0, 0);
            }
		} 
		else if(Utilities.IsLevelEditor) {
			// Not used in the editor scene. The component is destroyed after ShowGameLevels has
			// already run.
			Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// The null check covers the case where the persistent controller is destroyed first.
	/// </summary>
	private void OnDestroy()
	{
		if(PersistentGameController.singleton != null)
		{
			PersistentGameController.singleton.SnuggleEvent -= SnuggleSwitchHandler;
		}
	}
	
	/// <summary>
	/// Seconds an arrow key has been held. Up and down share this timer.
	/// </summary>
	private float timeKeyHeld = 0;
	
	private void Update()
    {
		// Holding the left mouse button during the medal animations speeds the game to three times
		// normal. Releasing it goes back to normal speed.
		if(animatingScores)
		{
			if(Input.GetMouseButton(0))
			{
				Time.timeScale = 3f;
			}
			else
			{
				Time.timeScale = 1f;
			}
		}
		
		// DEBUG ONLY
		if (Input.GetKeyDown(KeyCode.Alpha9) && Input.GetKeyDown(KeyCode.Alpha5))
        {
            // Both keys must register their down press in the same frame. Points are then added,
            // the buckets are re-read and unlocked, and the progress bar is rebuilt.
            GameController.AddToPlayerPoints(99);
            ForceReloadBuckets();
            singleton.UnlockBuckets();
            BucketProgressBar.Singleton.Initialize();

            print("Unlock all!");
        }

		if (levelList == null)
			levelList = GetComponentInChildren<LevelList>();
		
		// Keyboard navigation and Enter work only while the LevelList accepts input, for example
		// not during AnimateNewBestScores.
		bool levelListInput = levelList.InputEnabled;
		if (levelListInput)
		{
			if (Input.GetKeyDown(KeyCode.UpArrow))
			{
				singleton.SelectPreviousLevel();
				timeKeyHeld = 0f;
			}

			if (Input.GetKeyDown(KeyCode.DownArrow))
			{
				singleton.SelectNextLevel();
				timeKeyHeld = 0f;
			}
			
			// Auto-repeat: the first repeat fires once the key has been held past 0.4 s. Resetting
			// to 0.35 then makes each further step fire after about 0.05 s more, so holding Down
			// for one second steps roughly a dozen times.
			if (Input.GetKey(KeyCode.DownArrow))
			{
				timeKeyHeld += Time.deltaTime;
				if (timeKeyHeld > 0.4f)
				{
					singleton.SelectNextLevel();
					timeKeyHeld = 0.35f;
				}
			}
			if (Input.GetKey(KeyCode.UpArrow))
			{
				timeKeyHeld += Time.deltaTime;
				if (timeKeyHeld > 0.4f)
				{
					singleton.SelectPreviousLevel();
					timeKeyHeld = 0.35f;
				}
			}
			
			// In the main menu, play is started through the menu's coroutine. Anywhere else the
			// game scene is loaded directly with the current selection.
			if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
			{
				if (Utilities.IsMainMenu)
				{
					StartCoroutine(MainMenu.singleton.PlayLevel());
				}
				else
				{
					LoadLevel(LevelNames.game);
				}
			}
		}
	}
	
	/// <summary>
	/// Moves forward within the current bucket. At the bucket's end it moves to the first level of
	/// the next bucket. Example: at level 2 of a three-level bucket 0, it goes to bucket 1, level
	/// 0, unless that bucket is locked or empty, in which case nothing changes.
	/// </summary>
	public void SelectNextLevel()
    {
        int levelIdx = SelectedLevelIdx + 1;
        if (levelIdx < (currentBuckets[SelectedLevelBucketIdx].levelObjects.Count))
        {
            Bucket b = currentBuckets[SelectedLevelBucketIdx];
            // The current bucket's lock is checked as well, so no step happens inside a locked
            // bucket.
            if (b.locked)
                return;

            ChangeLevel(SelectedLevelBucketIdx, levelIdx);
        }
        else
        {
            // Past the last level of the last bucket, nothing happens and there is no wrap-around.
            int bucketIdx = SelectedLevelBucketIdx + 1;
            if (bucketIdx < currentBuckets.Count)
            {
                Bucket b = currentBuckets[bucketIdx];
                if (b.locked)
                    return;
                if (b.levelObjects.Count == 0)
                    return;

                levelIdx = 0;
                ChangeLevel(bucketIdx, levelIdx);
            }
        }
    }

    /// <summary>
    /// Mirror of SelectNextLevel. Before level 0 it jumps to the last level of the previous bucket.
    /// Example: at bucket 1, level 0, with bucket 0 holding four levels, it selects bucket 0, level
    /// 3.
    /// </summary>
    public void SelectPreviousLevel()
    {
        int levelIdx = SelectedLevelIdx - 1;
        if (levelIdx > -1)
        {
            Bucket b = currentBuckets[SelectedLevelBucketIdx];
            if (b.locked)
                return;

            ChangeLevel(SelectedLevelBucketIdx, levelIdx);
        }
        else
        {
            int bucketIdx = SelectedLevelBucketIdx - 1;
            if (bucketIdx > -1)
            {
                Bucket b = currentBuckets[bucketIdx];
                if (b.locked)
                    return;
                if (b.levelObjects.Count == 0)
                    return;

                levelIdx = b.levelObjects.Count - 1;
                ChangeLevel(bucketIdx, levelIdx);
            }
        }
    }

    /// <summary>
    /// Linear search by exact, case-sensitive name over currentBuckets.
    /// </summary>
    public void FindAndChangeToLevel(string _levelName)
    {
        int bucketIdx = 0;
        int levelIdx = 0;
        int found = 0;

        for (bucketIdx = 0; bucketIdx < currentBuckets.Count; ++bucketIdx)
        {
            Bucket b = currentBuckets[bucketIdx];

            for (levelIdx = 0; levelIdx < b.levelObjects.Count; ++levelIdx)
            {
                if (b.levelObjects[levelIdx].Name == _levelName)
                {
                    found = 1;
                    break;
                }
            }

            if (found == 1)
                break;

            // Resets levelIdx so the value handed on is 0 when no match is found. In that case
            // bucketIdx ends equal to currentBuckets.Count, and ChangeLevel clears the selection
            // and returns.
            levelIdx = 0;
        }

        ChangeLevel(bucketIdx, levelIdx);
    }

    /// <summary>
    /// The single path for selecting a level. It validates both indices, stores the object and the
    /// list's saved indices, refreshes the game-list regions, raises ChangeLevelEvent, reloads the
    /// score, applies the stats and scrolls the list.
    /// </summary>
    public void ChangeLevel(int bucketIdx, int levelIdx)
    {
        // Cleared first, so invalid indices leave nothing selected and blank texts rather than the
        // previous level.
        SelectedLevelObject = null;
        if (bucketIdx < 0 || bucketIdx >= currentBuckets.Count)
            return;

        Bucket bucket = currentBuckets[bucketIdx];
        if (levelIdx < 0 || levelIdx >= bucket.levelObjects.Count)
            return;

        LevelObject levelObj = bucket.levelObjects[levelIdx];

        SelectedLevelObject = levelObj;
        // The indices are stored only after validation succeeds, so the saved selection never
        // points past the end of a list.
        SelectedLevelBucketIdx = bucketIdx;
        SelectedLevelIdx = levelIdx;

        if (IsGameBuckets)
        {
            // The guest author region appears only for game levels with a non-empty ContestWinner.
            if (levelObj.ContestWinner != String.Empty)
            {
                guestAuthorRegion.SetActiveRecursively(true);
                guestAuthorText.text = levelObj.ContestWinner;
            }
            else
            {
                guestAuthorRegion.SetActiveRecursively(false);
            }
        }

        if (IsGameBuckets)
        {
            // The leaderboard region and button are shown only on the three iOS platforms and only
            // when the level has a leaderboard name. Everywhere else they are hidden.
            if (Utilities.platform == Platform.iPad || Utilities.platform == Platform.iPhone || Utilities.platform == Platform.iPhoneRetina)
            {
                if (levelObj.LeaderboardName == string.Empty)
                {
                    lbLevelRegion.SetActiveRecursively(false);
                    if (leaderboardButton)
                    {
                        leaderboardButton.active = false;
                    }
                }
                else
                {
                    lbLevelRegion.SetActiveRecursively(true);
                    if (leaderboardButton)
                    {
                        leaderboardButton.active = true;
                    }
                }
            }
            else
            {
                lbLevelRegion.SetActiveRecursively(false);
                if (leaderboardButton)
                {
                    leaderboardButton.active = false;
                }
            }
        }

        if (ChangeLevelEvent != null)
        {
            ChangeLevelEvent(levelObj.Name, levelObj.ShortDescription);
        }

        // The score must be loaded before ApplyLevelStats, which reads selectedLevelScore for the
        // trophy case and the best-run region.
        if (IsGameBuckets)
        {
            QueryScore();
        }

        ApplyLevelStats();
        // Scrolls the LevelList so the new selection is visible.
        levelList.ScrollToLevel(bucketIdx, levelIdx, true, false);
    }

    /// <summary>
    /// Looks the level up again by name instead of reusing the indices, so it still finds the level
    /// after the list's order or contents change. If the name is gone, the selection ends up
    /// cleared.
    /// </summary>
    public void RefreshSelection()
    {
        if (SelectedLevelObject != null)
        {
            FindAndChangeToLevel(SelectedLevelObject.Name);
        }
    }

    public void RefreshLastMedalAchieved()
    {
        // Passes the saved indices of the current list through to the LevelList.
        levelList.RefreshLastMedalAchieved(SelectedLevelBucketIdx, SelectedLevelIdx);
    }

    /// <summary>
    /// Shifts each off-screen transform by its offset and turns off LevelList input while keeping
    /// it undrawn. Running this twice would shift the transforms twice.
    /// </summary>
    public void HideDuringGame()
    {
        foreach (VectorTransformPair vtp in offScreenPositions)
        {
            vtp.t.localPosition += vtp.vec;
        }

        ToggleLevelList(false, false);
        levelList.HideGUI(scrollerOffset);
        bestRunRegion.Hide();
        nextMedalRegion.Hide();
    }

    /// <summary>
    /// Plays the post-run results. It diffs the old and new stored scores, flies in each newly
    /// earned medal one after another, shows the next-medal badge, animates bucket progress,
    /// animates any unlocked levels, and then gives input back.
    /// </summary>
    public IEnumerator AnimateNewBestScores()
    {
		animatingScores = true;

        // Input stays off for the whole sequence, and ToggleLevelList(true, true) near the end
        // turns it back on.
        ToggleLevelList(false, true);

        Vector3 medalRendererPosition = nextMedalT.position; // nextmedalregion position
        Vector3 offset = new Vector3(105f, 0f, 0f); // level list

        // Copies the score before QueryScore replaces selectedLevelScore, so the two can be
        // compared for new bests.
        LevelScore oldScores = new LevelScore(selectedLevelScore);
        QueryScore();

        // Keyed by medal name. A trophy-case renderer animates only when its GameObject name
        // appears among the keys.
        Dictionary<string, float> newBestScores = LevelScore.GetNewScoreDictionary(oldScores, selectedLevelScore);

        int numMedalsEarned = 0;
        for (int i = 0; i < trophyCase.earnedMedalRenderers.Length; ++i)
        {
            Renderer rend = trophyCase.earnedMedalRenderers[i];
            float newBestScore = 0;
            if (newBestScores.TryGetValue(rend.name, out newBestScore))
            {
                rend.enabled = true;
                rend.transform.position = medalRendererPosition;
                GameObject medal = rend.gameObject;

                iTween.MoveFrom(medal, iTween.Hash("position", (new Vector3(-1, 5, 5)) + offset, "time", 0.4f));
                iTween.ScaleFrom(medal, iTween.Hash("x", 32, "z", 32, "time", 0.4f, "easetype", iTween.EaseType.easeOutQuad));
                // earnedMedalText is indexed by the renderer's position i, so its order must match
                // earnedMedalRenderers.
                StartCoroutine(nextMedalRegion.DelayedShowMedalEarnedText(earnedMedalText[i], 0.4f, true, 0.4f, 0.4f));
                iTween.PunchScale(medal, iTween.Hash("x", 20, "z", 20, "delay", 0.45f, "time", 0.5f));
                iTween.MoveTo(medal, iTween.Hash("position", trophyCase.earnedMedalStartingPositions[i], "time", 0.4f, "delay", 0.7f));
                iTween.ScaleTo(medal, iTween.Hash("x", 15, "z", 15, "time", 0.4f, "delay", 0.7f));

                // The clip is chosen by how many medals have been earned so far in this sequence,
                // not by medal index. Earning three medals plays clips 0, 1 and 2.
                AudioManager.Singleton.Play(medalAudio[numMedalsEarned]);
                numMedalsEarned++;

                // About 1.1 s per medal lets the 0.7 s delay plus the 0.4 s return tween finish
                // before the next medal starts.
                yield return new WaitForSeconds(1.1f);
            }
        }

        // Redraws the trophy case and regions from the new score, then hides every renderer in the
        // next-medal region except the medal itself, which pops in with its text.
        ApplyLevelStats();
        Renderer[] renderers = nextMedalRegion.GetComponentsInChildren<Renderer>();
        foreach (Renderer rend in renderers)
        {
            rend.enabled = false;
        }

        nextMedalT.renderer.enabled = true;
        GameObject nextMedalGO = nextMedalT.gameObject;
        iTween.ScaleFrom(nextMedalGO, iTween.Hash("x", 0, "z", 0, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad));
        StartCoroutine(nextMedalRegion.DelayedShowNextMedalText(0.75f, SelectedLevelObject.Name));
        iTween.PunchScale(nextMedalGO, iTween.Hash("x", 20, "z", 20, "delay", 0.25f, "time", 1f));
		
        // Bucket progress can only change when points were earned, so without a new medal this
        // step is skipped.
        if (numMedalsEarned > 0)
        {
            yield return StartCoroutine(BucketProgressAnimation());
        }
		
		// The mouse speed-up ends before the unlock animation, and the time scale is forced back
		// to normal in case the button was still held.
		animatingScores = false;
		Time.timeScale = 1f;

        if (bucketsUnlocked)
        {
            yield return levelList.StartCoroutine(levelList.AnimateUnlockNewLevels());
        }

        ToggleLevelList(true, true);

        // After the tutorial, the level-select tutorial prefab appears the first time instead of
        // input being turned back on. The rating countdown advances only after other levels.
        if (GameController.levelObj.Name == "Tutorial")
        {
            bool levelSelectTutorialShown = PlayerPrefs.GetInt(PrefKeys.levelSelectTutorialShown, 0) == 1;
            if (!levelSelectTutorialShown)
            {
                Instantiate(levelSelectTutorialPrefab);
            }
            else
            {
                GameGUIController.singleton.InputEnabled = true;
            }
        }
        else
        {
            GameGUIController.singleton.InputEnabled = true;
            CheckIfShowRatingDialog();
        }

        playButtonGlowAnimation.Play();
    }
	
	/// <summary>
	/// Fades both bars from transparent to black in about a third of a second. It uses real time,
	/// so the fade ignores Time.timeScale. If either renderer is missing it does nothing.
	/// </summary>
	public IEnumerator BlackBars()
    {
        if (blackBarL == null || blackBarR == null)
        {
            yield break;
        }

        float lastTime = Time.realtimeSinceStartup;
        Color blackBarColor = new Color(0f, 0f, 0f, 0f);

        while (true)
        {
            if (blackBarColor.a > 0.99f)
                break;

            // Alpha rises by 3 per real second. The loop exits once it passes 0.99, and the colour
            // is then snapped to opaque black so no fractional alpha is left.
            blackBarColor.a += (Time.realtimeSinceStartup - lastTime) * 3f;
            blackBarL.material.color = blackBarColor;
            blackBarR.material.color = blackBarColor;
            lastTime = Time.realtimeSinceStartup;

            yield return null;
        }

        blackBarColor = Color.black;
        blackBarL.material.color = blackBarColor;
        blackBarR.material.color = blackBarColor;
    }

    /// <summary>
    /// Animates the progress bar between the last unlocked and the next locked bucket thresholds,
    /// unlocks buckets, and then shows the leftover progress toward the following bucket. If either
    /// bucket is missing the bar is hidden.
    /// </summary>
    private IEnumerator BucketProgressAnimation()
    {
        float currentPercentage = BucketProgressBar.Singleton.Percentage;
        Bucket lastUnlockedBucket = GetLastUnlockedBucket();
        Bucket nextLockedBucket = GetNextLockedBucket();

        if (lastUnlockedBucket == null || nextLockedBucket == null)
        {
            BucketProgressBar.Singleton.SetVisible(false);
            yield break;
        }

        int currentPlayerPoints = PlayerPrefs.GetInt(PrefKeys.playerPoints, 0);
        int relativePoints = currentPlayerPoints - lastUnlockedBucket.pointsToUnlock;
        int relativePointsToUnlock = nextLockedBucket.pointsToUnlock - lastUnlockedBucket.pointsToUnlock;

        // Progress is relative to the current bucket span. With thresholds 10 and 30 and 25
        // points, that is (25-10)/(30-10) = 0.75.
        float newPercentage = (float)relativePoints / (float)relativePointsToUnlock;
        int scoresAfterFull = 0; // we "blow through" a bucket, but the new one should reflect this
        if (newPercentage > 1f)
        {
            newPercentage = 1f;
            // When a single run passes the next threshold, the bar is capped at full and the
            // surplus is kept. With 35 points and a next threshold of 30, scoresAfterFull is 5.
            scoresAfterFull = currentPlayerPoints - nextLockedBucket.pointsToUnlock;
        }

        yield return StartCoroutine(AnimateBucketProgressBar(currentPercentage, newPercentage, relativePointsToUnlock));

        // Unlocking happens only after the bar has filled, so the unlock effect follows the
        // animation.
        bucketsUnlocked = UnlockBuckets();
        if (bucketsUnlocked)
        {
            BucketProgressBar.Singleton.BucketUnlockedFX();
        }

        lastUnlockedBucket = GetLastUnlockedBucket();
        nextLockedBucket = GetNextLockedBucket();
        
        if (lastUnlockedBucket != null && nextLockedBucket != null)
        {
            relativePoints = currentPlayerPoints - lastUnlockedBucket.pointsToUnlock;
            relativePointsToUnlock = nextLockedBucket.pointsToUnlock - lastUnlockedBucket.pointsToUnlock;

            // Continuing the example: if the new span runs from 30 to 60, the bar restarts from 0
            // and animates to 5/30, about 0.17. This call is not awaited.
            if (scoresAfterFull != 0)
            {
                // the new bucket unlocked, but we should draw our leftover scores into this bucket as well
                newPercentage = (float)scoresAfterFull / (float)relativePointsToUnlock;
                StartCoroutine(AnimateBucketProgressBar(0, newPercentage, relativePointsToUnlock));
            }
            else
            {
                // Without surplus, the bar is set directly to the current position in the new
                // span.
                BucketProgressBar.Singleton.SetRatio(relativePoints, relativePointsToUnlock);
                float percentage = (float)relativePoints / (float)relativePointsToUnlock;
                BucketProgressBar.Singleton.SetPercentage(percentage);
            }
        }
        else
        {
            BucketProgressBar.Singleton.SetVisible(false);
        }
    }

    /// <summary>
    /// Eases the bar toward targetPercentage with SmoothDamp, once per frame. The point counter is
    /// updated only when the floored point value changes. For example, with pointGoal 20, a bar at
    /// 0.5 shows 10.
    /// </summary>
    private IEnumerator AnimateBucketProgressBar(float currentPercentage, float targetPercentage, int pointGoal)
    {
        float tempPercentage = currentPercentage;
        float smoothTime = 0.6f;
        float percentageVelocity = 0f;
        int tempPlayerPoints = Mathf.FloorToInt(tempPercentage * pointGoal);

        while (true)
        {
            // Roughly duplicated in:
            // LevelSelect.cs AnimateBucketProgressBar
            // LevelSelect_TrophyCase.cs SetMedals
            tempPercentage = Mathf.SmoothDamp(tempPercentage, targetPercentage, ref percentageVelocity, smoothTime);
            int newTempPlayerPoints = Mathf.FloorToInt(tempPercentage * pointGoal);

            if (newTempPlayerPoints != tempPlayerPoints)
            {
                BucketProgressBar.Singleton.SetRatio(newTempPlayerPoints, pointGoal);
                tempPlayerPoints = newTempPlayerPoints;
            }

            BucketProgressBar.Singleton.SetPercentage(tempPercentage);

            // Ends once the bar is within 0.01 below the target, and writes the exact target
            // points. If the bar starts above the target, this condition holds on the first frame
            // and the loop stops at once.
            if (targetPercentage - tempPercentage < 0.01f)
            {
                newTempPlayerPoints = Mathf.FloorToInt(targetPercentage * pointGoal);
                BucketProgressBar.Singleton.SetRatio(newTempPlayerPoints, pointGoal);
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Tweens the first child with this name back to the on-screen local position recorded in
    /// Start. It ignores the time scale, so it still runs while the game is sped up or paused.
    /// </summary>
    public void SlideIn(string transformName, float time)
    {
        VectorTransformPair foundPair = null;

        foreach (VectorTransformPair vtp in onScreenPositions)
        {
            if (vtp.t.name == transformName)
            {
                foundPair = vtp;
                break;
            }
        }

        if (foundPair == null)
        {
            Debug.Log("Couldn't find " + transformName + " to slide in");
            return;
        }

        iTween.MoveTo(foundPair.t.gameObject, iTween.Hash("position", foundPair.vec, "time", 1f, "ignoretimescale", true, "islocal", true, "easetype", iTween.EaseType.easeInOutCubic));
    }

    /// <summary>
    /// Slides the scroller background from 6 units right of where it is now back to its recorded
    /// on-screen position over one second, shaped by scrollerMoveCurve. The LevelList slides in at
    /// the same time. A child named ScrollerBackground must exist.
    /// </summary>
    public IEnumerator MoveScroller()
    {
        VectorTransformPair pair = null;
        foreach (VectorTransformPair vtp in onScreenPositions)
        {
            if (vtp.t.name == "ScrollerBackground")
            {
                pair = vtp;
                break;
            }
        }

        Transform scrollerBgT = pair.t;

        Vector3 startPos = scrollerBgT.localPosition;
        startPos.x += 6f;
        Vector3 scrollerBgStartingPos = startPos;
        Vector3 scrollerBgEndPos = pair.vec;

        StartCoroutine(levelList.SlideIn(scrollerOffset, scrollerMoveCurve));

        float startTime = Time.time;
        float duration = 1f;
        // Uses scaled Time.time, unlike SlideIn, so this animation follows Time.timeScale.
        while (Time.time - startTime < duration)
        {
            float percentage = (Time.time - startTime) / duration;
            float point = scrollerMoveCurve.Evaluate(percentage);
            scrollerBgT.localPosition = Vector3.Lerp(scrollerBgStartingPos, scrollerBgEndPos, point);
            yield return null;
        }

        // Snaps to the end position, because the last frame inside the loop usually lands just
        // short of duration.
        scrollerBgT.localPosition = scrollerBgEndPos;
        yield return null;
    }
	
	/// <summary>
	/// Called from the SelectedLevelObject setter and after the option switch. It picks the
	/// displayed name and description for the current selection.
	/// </summary>
	public void UpdateLevelNameAndDescription()
    {
        string lvlName = String.Empty;
        string lvlDesc = String.Empty;

        if (SelectedLevelObject != null)
        {
            // Levels outside the game list, and every level while the option is on, show their
            // stored text unchanged.
            if (!IsGameBuckets || Options.SnuggleEnabled)
            {
                lvlName = SelectedLevelObject.Name;
                lvlDesc = SelectedLevelObject.ShortDescription;
            }
            else
            {
                // Otherwise game levels replace "Fuzzy" with "Baby" and "fuzzies" with "babies".
                // String.Replace is case-sensitive, so other capitalisations stay as they are.
                lvlName = SelectedLevelObject.Name.Replace("Fuzzy", "Baby");
                lvlDesc = SelectedLevelObject.ShortDescription.Replace("fuzzies", "babies");
            }
        }
        else if (IsMyBuckets)
        {
            // An empty user list has nothing to play or edit, so the play button, its collider and
            // its glow are turned off.
            playLevelButton.active = false;
            playlevelButtonColliderGO.active = false;
            playButtonGlowRenderer.enabled = false;
        }

        levelNameText.text = lvlName;
        levelDescriptionText.text = lvlDesc;
    }

    /// <summary>
    /// Requires a non-null SelectedLevelObject. ChangeLevel calls it only after a successful
    /// selection, and AnimateNewBestScores after a run.
    /// </summary>
    public void ApplyLevelStats()
    {
        // The "Only In Full Version!" placeholder level cannot be played, so its play button is
        // hidden.
        if (SelectedLevelObject.Name == "Only In Full Version!")
        {
            playButtonGlowRenderer.enabled = false;
            playButtonGlowAnimation.Stop();
            playlevelButtonColliderGO.active = false;
            playLevelButton.active = false;
        }
        else
        {
            playButtonGlowRenderer.enabled = true;
            playButtonGlowAnimation.Play();
            playlevelButtonColliderGO.active = true;
            playLevelButton.active = true;
        }

        // The tutorial shows only the trophy-case label, the shadow and, once the saved completion
        // flag is 1, its single medal.
        if (SelectedLevelObject.Name == "Tutorial")
        {
            trophyCase.Hide();
            trophyCase.trophyCaseLabelRenderer.enabled = true;
            trophyCase.tutorialShadowRenderer.enabled = true;
            if (PlayerPrefs.GetInt(PrefKeys.tutorialCompleted, 0) == 1)
                trophyCase.tutorialMedalRenderer.enabled = true;
            else
                trophyCase.tutorialMedalRenderer.enabled = false;
        }
        else if (IsMyBuckets || SelectedLevelObject.Name == "Only In Full Version!")
        {
            trophyCase.Hide();
        }
        else
        {
            trophyCase.ShowMedals(selectedLevelScore);
        }

        // The game list shows the next medal to earn. The user list shows the level's type in the
        // same region.
        if (IsGameBuckets)
        {
            nextMedalRegion.HandleNextMedal(SelectedLevelObject.Name);
        }
        else if (IsMyBuckets)
        {
            nextMedalRegion.ShowCustomLevelType(SelectedLevelObject.LevelType);
        }

        if (IsMyBuckets || SelectedLevelObject.Name == "Tutorial")
        {
            bestRunRegion.Hide();
        }
        else if (SelectedLevelObject.Name == "Only In Full Version!")
        {
            bestRunRegion.ShowOnlyInFullVersion();
        }
        else if (selectedLevelScore.bestTime == int.MaxValue)
        {
            // A bestTime of int.MaxValue marks a level that has never been finished, so "not yet
            // played" is shown instead of run data.
            bestRunRegion.ShowLevelNotYetPlayed();
        }
        else
        {
            bestRunRegion.ShowBestRunData(selectedLevelScore.bestTime, selectedLevelScore.bestAliveCargo);
        }
    }

    /// <summary>
    /// Reads the level's stored score string, keyed by prefix plus level name, with an empty string
    /// when nothing is saved. The next medal is then computed from it, except for the tutorial.
    /// </summary>
    private void QueryScore()
    {
        string pref = PlayerPrefs.GetString(PrefKeys.levelPrefPrefix + SelectedLevelObject.Name, string.Empty);
        selectedLevelScore = new LevelScore(pref);
        if (SelectedLevelObject.Name != "Tutorial")
        {
            nextMedalRegion.CalculateNextMedal(selectedLevelScore, SelectedLevelObject);
        }
    }

    /// <summary>
    /// Returns true only when the medal details were shown. Nothing is shown with no selection, for
    /// the tutorial, or for the full-version placeholder.
    /// </summary>
    public bool ShowMedalData(int medalIdx)
    {
        if (SelectedLevelObject == null)
            return false;

        if (SelectedLevelObject.Name != "Tutorial" && SelectedLevelObject.Name != "Only In Full Version!")
        {
            nextMedalRegion.ShowMedalData(medalIdx, selectedLevelScore, SelectedLevelObject);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Switches the region back to the next medal only when it currently shows something else.
    /// </summary>
    public void ShowNextMedalData()
    {
        if (nextMedalRegion.shownMedal != LevelSelect_NextMedalRegion.ShownMedal.NextMedal)
        {
            nextMedalRegion.HandleNextMedal(SelectedLevelObject.Name);
        }
    }

	/// <summary>
	/// Only the user list may create levels. The style dialog handles the choice that follows.
	/// </summary>
	public void CreateNewLevel()
	{
		if (!IsMyBuckets)
			return;
		
		LevelEditorDialogs.singleton.ShowLevelStyleDialog = true;
	}
	public void CreateNewLevelFromSource(string sourceLevelName)
	{
		if (!IsMyBuckets)
			return;
		
		PrimaryController.Singleton.CreateNewLevel(sourceLevelName);

        // Selects the last index of the user list, where this code expects the new level to be,
        // before ShowMyLevels passes that index on to ChangeLevel.
        SelectedLevelIdx = myBuckets[0].levelObjects.Count - 1;
        deleteLevelButton.active = true;
		ShowMyLevels();
	}
	/// <summary>
	/// Deletes the selected user level and picks a neighbour. If the deleted level was not last,
	/// the same index is kept, which now holds the following level. If it was last, the first level
	/// is selected. Example: with five levels, deleting index 2 keeps 2 and deleting index 4 goes
	/// to 0.
	/// </summary>
	public void DeleteLevel()
	{
		if (!IsMyBuckets || SelectedLevelObject == null)
			return;
		
        int oldMyBucketIdx = 0;
        if (SelectedLevelIdx < myBuckets[0].levelObjects.Count - 1)
            oldMyBucketIdx = SelectedLevelIdx;
		
		PrimaryController.Singleton.DeleteLocalLevel(SelectedLevelObject);
		
		// The count is read again after deletion. When the list is empty, the delete button is
		// hidden instead.
		if (myBuckets[0].levelObjects.Count > 0)
		{
            SelectedLevelIdx = oldMyBucketIdx;
		}
		else
		{
			deleteLevelButton.active = false;
		}
		ShowMyLevels();
	}
	
	/// <summary>
	/// Expects the XML layout buckets &gt; bucket (attributes name, unlock, draw) &gt; level
	/// (attribute name). Each level is loaded from resources as it is read. Missing attributes keep
	/// the Bucket defaults, and int.Parse throws on non-numeric values.
	/// </summary>
	private void LoadGameBuckets()
	{
		// The WebPlayer build reads a separate bucket resource from every other platform.
		string bucketsResourceName = Utilities.platform == Platform.WebPlayer ? "BucketsDemo" : "Buckets";
		TextAsset txtAsset = Resources.Load(bucketsResourceName, typeof(TextAsset)) as TextAsset;
		MemoryStream ms = new MemoryStream(txtAsset.bytes);
		XmlTextReader mXR = new XmlTextReader(ms);

        while (mXR.Read())
        {
            if (mXR.NodeType == XmlNodeType.Element && mXR.Name.Equals("buckets"))
            {
                // start buckets
                gameBuckets = new List<Bucket>(10);
                // Each "buckets" element starts a fresh list, so calling this again replaces
                // gameBuckets instead of adding to it.
                while (mXR.Read())
                {
                    // exit early if we are at end of buckets
                    if (mXR.NodeType == XmlNodeType.EndElement && mXR.Name == "buckets")
                    {
                        break;
                    }

					// parse bucket
					if (mXR.NodeType == XmlNodeType.Element && mXR.Name == "bucket")
					{
						Bucket tempBucket = new Bucket();

						if (mXR.MoveToAttribute("name"))
						{
							tempBucket.name = mXR.Value;
						}
						if (mXR.MoveToAttribute("unlock"))
						{
							tempBucket.pointsToUnlock = int.Parse(mXR.Value);
						}
						if (mXR.MoveToAttribute("draw"))
						{
							// Only a draw value of exactly 1 counts as true.
							tempBucket.drawInLevelList = int.Parse(mXR.Value) == 1;
						}

                        List<LevelObject> tempList = new List<LevelObject>(5);
                        while (mXR.Read())
                        {
                            // exit early if at end of bucket
                            if (mXR.NodeType == XmlNodeType.EndElement && mXR.Name == "bucket")
                            {
                                break;
                            }

                            // parse level inside bucket
                            if (mXR.NodeType == XmlNodeType.Element && mXR.Name == "level")
                            {
                                    if (mXR.MoveToAttribute("name"))
                                {
                                    tempList.Add(LevelLoader.LoadLevelFromResources(mXR.Value));
                                }
                            }
                        }

						tempBucket.levelObjects = tempList;
						gameBuckets.Add(tempBucket);
					}
				}
            }
        }
    }

    /// <summary>
    /// Returns true when at least one bucket changed from locked to unlocked in this call. Buckets
    /// that were already unlocked do not count.
    /// </summary>
    public bool UnlockBuckets()
    {
        bool emit = false;
        int playerPoints = PlayerPrefs.GetInt(PrefKeys.playerPoints, 0);

        foreach (Bucket b in gameBuckets)
        {
            // unlock bucket
            if (b.locked && b.pointsToUnlock <= playerPoints)
            {
                b.locked = false;
                emit = true;
            }
        }

        return emit;
    }

    /// <summary>
    /// Returns the first locked bucket in list order, or null when none is locked.
    /// </summary>
    public Bucket GetNextLockedBucket()
    {
        foreach (Bucket b in gameBuckets)
        {
            if (b.locked)
            {
                return b;
            }
        }
        return null;
    }

    /// <summary>
    /// Walks from the start and stops at the first locked bucket, so this returns the bucket just
    /// before it even if later buckets are unlocked. It returns null when the first bucket is
    /// locked.
    /// </summary>
    public Bucket GetLastUnlockedBucket()
    {
        Bucket last = null;

        foreach (Bucket b in gameBuckets)
        {
            if (b.locked)
            {
                break;
            }
            last = b;
        }

        return last;
    }

    /// <summary>
    /// Same walk as GetLastUnlockedBucket but counts positions. For [unlocked, unlocked, locked] it
    /// returns 1, and -1 when the first bucket is locked or the list is empty.
    /// </summary>
    public int GetLastUnlockedBucketIndex()
    {
        int idx = -1;

        foreach (Bucket b in gameBuckets)
        {
            if (b.locked)
            {
                break;
            }
            idx++;
        }

        return idx;
    }

    /// <summary>
    /// Re-parses the XML, which creates new Bucket and level objects, re-applies unlocks, and
    /// rebinds the list. The selection is found again by name because the old object belongs to the
    /// replaced list.
    /// </summary>
    public void ForceReloadBuckets()
    {
        LoadGameBuckets();
        UnlockBuckets();

        currentBuckets = gameBuckets;
        levelList.SetBuckets(currentBuckets);
        levelList.ScrollToLevel(SelectedLevelBucketIdx, SelectedLevelIdx, true, false);

        if (SelectedLevelObject != null)
            FindAndChangeToLevel(SelectedLevelObject.Name);
    }

    /// <summary>
    /// Hands the selection to the target scene through static fields. The game scene also gets the
    /// name remembered for the next return to the menu.
    /// </summary>
    public void LoadLevel(string sceneName)
    {
        GameController.levelObj = SelectedLevelObject;

		if (sceneName == LevelNames.game)
		{
			PlayerPrefs.SetString(PrefKeys.lastPlayedLevel, SelectedLevelObject.Name);
		}
		else if (sceneName == LevelNames.levelEditor)
		{
			PrimaryController.Singleton.selectedLevel = SelectedLevelObject;
		}

        Application.LoadLevel(sceneName);
    }

    /// <summary>
    /// Compares names case-insensitively using the current culture. It returns false before the
    /// buckets are loaded.
    /// </summary>
    public bool GameLevelsContainName(string levelName)
    {
        if (gameBuckets == null)
            return false;

        foreach (Bucket b in gameBuckets)
        {
            foreach (LevelObject lo in b.levelObjects)
            {
                if (lo.Name.Equals(levelName, StringComparison.CurrentCultureIgnoreCase))
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Switches to the game list and restores its saved selection. The progress bar appears only
    /// when there are both an unlocked and a locked bucket. The shared play button is reconfigured
    /// for playing.
    /// </summary>
    public void ShowGameLevels()
    {
        if (gameBuckets == null)
            LoadGameBuckets();

        currentBuckets = gameBuckets;
        levelList.SetBuckets(currentBuckets);
        ChangeLevel(SelectedLevelBucketIdx, SelectedLevelIdx);
        BucketProgressBar.Singleton.SetVisible(GetLastUnlockedBucket() != null && GetNextLockedBucket() != null);

        if (createNewLevelButton != null)
            createNewLevelButton.active = false;
        if (deleteLevelButton != null)
            deleteLevelButton.active = false;

        // The same button object is used for both lists. Its action string and materials decide
        // whether it plays or edits.
        Button tempButton = playlevelButtonColliderGO.GetComponent<Button>();
        tempButton.action = "play";
        tempButton.materials = playButtonMaterials;
        playLevelButton.active = true;
        playLevelButton.renderer.sharedMaterial = playButtonMaterials[0];
    }

    /// <summary>
    /// Switches to the user's levels, creating the single "My Levels" bucket on first use. It then
    /// hides the game-only regions that ChangeLevel may have just shown and reconfigures the button
    /// for editing.
    /// </summary>
    public void ShowMyLevels()
    {
		if (myBuckets == null)
		{
			myBuckets = new List<Bucket>(1);
			Bucket userLevels = new Bucket();
			userLevels.drawInLevelList = true;
			userLevels.locked = false;
			userLevels.name = "My Levels";
			// The bucket holds the controller's list object itself, so its count reflects what the
			// controller currently keeps in that list.
			userLevels.levelObjects = PrimaryController.Singleton.completeUserLevelList;
			myBuckets.Add(userLevels);
		}
		
		currentBuckets = myBuckets;
        levelList.SetBuckets(currentBuckets);
		ChangeLevel(SelectedLevelBucketIdx, SelectedLevelIdx);
        trophyCase.Hide();
        bestRunRegion.Hide();
        guestAuthorRegion.SetActiveRecursively(false);
        lbLevelRegion.SetActiveRecursively(false);
        BucketProgressBar.Singleton.SetVisible(false);
        if (SelectedLevelObject == null)
        {
            nextMedalRegion.Hide();
        }

        if (createNewLevelButton != null)
            createNewLevelButton.active = true;
        if (deleteLevelButton != null)
            deleteLevelButton.active = true;
		// Overrides the line above: the delete button is visible only when the user list has at
		// least one level.
		deleteLevelButton.active = myBuckets[0].levelObjects.Count > 0;

        Button tempButton = playlevelButtonColliderGO.GetComponent<Button>();
        tempButton.action = "edit";
        tempButton.materials = editButtonMaterials;
        playLevelButton.renderer.sharedMaterial = editButtonMaterials[0];
    }

    /// <summary>
    /// Looks up the LevelList lazily, because this can be called before Start has found it.
    /// </summary>
    public void ToggleLevelList(bool inputEnabled)
    {
        if (levelList == null)
            levelList = GetComponentInChildren<LevelList>();

        levelList.InputEnabled = inputEnabled;
    }

    /// <summary>
    /// Also sets whether the LevelList is drawn. HideDuringGame uses this to hide it while the
    /// results animation is prepared.
    /// </summary>
    public void ToggleLevelList(bool inputEnabled, bool draw)
    {
        if (levelList == null)
            levelList = GetComponentInChildren<LevelList>();

        levelList.InputEnabled = inputEnabled;
        levelList.Draw = draw;
    }
	
	public void LevelListInput()
	{
		levelList.ActivateInput();
	}
    public void SetFadeAmount(float fadeAmount)
	{
		levelList.FadeAmount = fadeAmount;
	}
	
	/// <summary>
	/// Counts down the saved number of finished runs before the rating prompt, which appears only
	/// on the iOS platforms and only on the call that reaches exactly 0. A missing key reads as 0
	/// and is stored as -1.
	/// </summary>
	private void CheckIfShowRatingDialog()
	{
		PlayerPrefs.SetInt(PrefKeys.numTimesUntilShowRating, PlayerPrefs.GetInt(PrefKeys.numTimesUntilShowRating) - 1);
		
		print ("Num times until showing rating dialog: " + PlayerPrefs.GetInt(PrefKeys.numTimesUntilShowRating));
		if (PlayerPrefs.GetInt(PrefKeys.numTimesUntilShowRating) == 0)
		{
			if(Utilities.platform == Platform.iPad || Utilities.platform == Platform.iPhone || Utilities.platform == Platform.iPhoneRetina)
			{
				iPhoneUtilities.Singleton.ShowAlertOfType(ALERT_TYPE.NEW_GUI_RATE_US);
			}
		}
	}

	#region -=- Singleton-like -=-

	/// <summary>
	/// Assigned in Awake. Update and other scripts reach the screen through it.
	/// </summary>
	public static LevelSelect singleton;

	#endregion
}

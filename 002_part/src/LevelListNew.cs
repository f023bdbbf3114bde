/*
 * Builds and scrolls a vertical list of bucket headers and level entries that its own camera
 * renders. SetBuckets lays out pooled items top-down from itemStartHeight under a LevelListItems
 * root and derives bottomCamHeight from the list's height, and ScrollPosition then moves the
 * camera between bottomCamHeight and topCamHeight. Update turns mouse drags into scrolling with
 * decaying inertia. A short press and release on one collider with little movement becomes a
 * selection, found through item names of the form "bucket:level". Start must fill the pools before
 * SetBuckets runs, and the fade and alpha helpers tint the instanced materials of every pooled
 * item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class LevelListNew : LevelList
{
	/// <summary>
	/// A press counts as a click only if it is released within this many seconds.
	/// </summary>
	private const float clickTimeThreshold = 0.5f;
	/// <summary>
	/// Compared against the pointer's vertical travel in screen pixels between press and release,
	/// not against the camera position.
	/// </summary>
	private const float clickScrollPositionThreshold = 0.5f;
	/// <summary>
	/// Set once CalculateHeightParams has run, so the camera-derived heights are measured only on
	/// the first SetBuckets.
	/// </summary>
	private bool heightParamsCalculated;
	private Collider initialCollider;
	private float initialTime;
	/// <summary>
	/// Holds the mouse Y at the press, in screen pixels.
	/// </summary>
	private float initialScrollPosition;
	/// <summary>
	/// The item currently styled as selected; DeselectLevelItem restores its normal style.
	/// </summary>
	private LevelItem lastSelectedLevelItem;
	/// <summary>
	/// World-space Y where the first bucket header is placed; SetBuckets lays items downward from
	/// here.
	/// </summary>
	private float itemStartHeight;
	private float viewportHeight;
	private float topCamHeight;
	/// <summary>
	/// Lowest camera Y, recomputed by every SetBuckets; it never exceeds topCamHeight, so the clamp
	/// in ScrollPosition keeps a valid range.
	/// </summary>
	private float bottomCamHeight;
	public float scrollWheelSpeedModifier;
	
	public LevelListNewSettings mySettings;

	/// <summary>
	/// Indexed by the medal index chosen in SetLevelItemMedal, which can be 6, so that path needs
	/// at least seven entries.
	/// </summary>
	public Material[] medalMaterials;

	public GameObject levelItemPrefab;

	public GameObject bucketItemPrefab;

	public GameObject levelSeparatorPrefab;
	
	/// <summary>
	/// Created on the first SetBuckets; every pooled item is re-parented here, and lookups by name
	/// search only its direct children.
	/// </summary>
	private Transform levelListItemsT;

	private bool viewportRectangleCalculated = false;

	/// <summary>
	/// The world bounds of this renderer decide which part of the screen the list camera draws
	/// into.
	/// </summary>
	public Renderer boundsRenderer;

	public Camera cam;
	
	public Transform camT;

	/// <summary>
	/// Setting clamps the value and moves the camera on Y. With bottom -8 and top 2, setting 5
	/// stores 2.
	/// </summary>
	public float ScrollPosition
	{
		get
		{
			return scrollPosition;
		}
		set
		{
			scrollPosition = Mathf.Clamp(value, bottomCamHeight, topCamHeight);
			Vector3 localPosition = camT.localPosition;
			localPosition.y = scrollPosition;
			camT.localPosition = localPosition;
		}
	}

	public int initialBucketItemCount;
	private List<BucketItem> bucketItems;
	private IEnumerable<BucketItem> freeBucketItemQuery;
	
	/// <summary>
	/// Returns the first hidden pooled bucket item and creates one if none is hidden. The LINQ
	/// query is deferred, so it is re-run on each access and sees items added later. The caller
	/// must make the item visible, or the next call returns the same one.
	/// </summary>
	private BucketItem NextBucketItem
	{
		get
		{
			if (freeBucketItemQuery == null)
				freeBucketItemQuery = from item in bucketItems where !item.Visible select item;
			BucketItem result = freeBucketItemQuery.FirstOrDefault<BucketItem>();
			if (result == null)
				result = CreateBucketItem();
			return result;
		}
	}
	
	public int initialLevelItemCount;
	private List<LevelItem> levelItems;
	private IEnumerable<LevelItem> freeLevelItemQuery;
	
	private LevelItem NextLevelItem
	{
		get
		{
			if (freeLevelItemQuery == null)
				freeLevelItemQuery = from item in levelItems where !item.Visible select item;
			LevelItem result = freeLevelItemQuery.FirstOrDefault<LevelItem>();
			if (result == null)
				result = CreateLevelItem();
			return result;
		}
	}
	
	private List<GameObject> levelSeparators;
	private IEnumerable<GameObject> freeLevelSeparatorQuery;

	private bool trackInput;
	private float lockIconPosX;
	private float lockIconPosYOffset;
	private Transform t;

	/// <summary>
	/// Separators are plain GameObjects, so GameObject.active serves as the free flag instead of a
	/// Visible property.
	/// </summary>
	private GameObject NextLevelSeparator
	{
		get
		{
			if (freeLevelSeparatorQuery == null)
				freeLevelSeparatorQuery = from item in levelSeparators where !item.active select item;
			GameObject result = freeLevelSeparatorQuery.FirstOrDefault<GameObject>();
			if (result == null)
				result = CreateLevelSeparator();
			return result;
		}
	}
	
	/// <summary>
	/// Toggles the list camera, and computes its screen rectangle the first time drawing is turned
	/// on.
	/// </summary>
	public override bool Draw
	{
		get
		{
			return draw;
		}
		set
		{
			draw = value;
			cam.enabled = draw;
			
			if(draw && !viewportRectangleCalculated)
			{
				CalculateViewportRectangle();
			}
		}
	}
	
	/// <summary>
	/// Fading darkens the RGB channels to 1 - amount, so 0.25 gives a 0.75 grey.
	/// </summary>
	public override float FadeAmount
	{
		get
		{
			return fadeAmount;
		}
		set
		{
			fadeAmount = value;
			SetFadeItemsColor(1-fadeAmount);
		}
	}
	
	/// <summary>
	/// The orthographic size is set here, before any CalculateHeightParams, because the world
	/// heights measured there depend on it.
	/// </summary>
	private void Awake()
	{
		useGUILayout = false;
		
		cam.orthographicSize = mySettings.orthographicSize;
	}
	
	/// <summary>
	/// Pre-fills the bucket and level pools with hidden instances; the separator list starts empty.
	/// SetBuckets iterates these lists, so it can only run after this.
	/// </summary>
	private void Start()
	{
		t = transform;
		levelSelect = LevelSelect.singleton;
		bucketItems = new List<BucketItem>(initialBucketItemCount);
		for(int i = 0; i < initialBucketItemCount; ++i)
			CreateBucketItem();
		levelItems = new List<LevelItem>(initialLevelItemCount);
		for(int i = 0; i < initialLevelItemCount; ++i)
			CreateLevelItem();
		levelSeparators = new List<GameObject>(initialLevelItemCount);
		
		PersistentGameController.singleton.SnuggleEvent += new PersistentGameController.SnuggleEventHandler(SnuggleSwitchHandler);
	}
	
	/// <summary>
	/// Removing a new delegate for the same method and target unsubscribes the one added in Start.
	/// </summary>
	private void OnDestroy()
	{
		if (PersistentGameController.singleton != null)
		{
			PersistentGameController.singleton.SnuggleEvent -= new PersistentGameController.SnuggleEventHandler(SnuggleSwitchHandler);
		}
	}
	
	/// <summary>
	/// Reapplies every medal. This relies on bucket i being shown by bucketItems[i], which
	/// SetBuckets guarantees by hiding all items and then taking them in list order.
	/// </summary>
	private void SnuggleSwitchHandler()
	{
		for(int bucketIdx = 0; bucketIdx < buckets.Count; ++bucketIdx)
		{
			Bucket bucket = buckets[bucketIdx];
			for(int levelIdx = 0; levelIdx < bucket.levelObjects.Count; ++levelIdx)
			{
				LevelObject levelObject = bucket.levelObjects[levelIdx];
				LevelItem levelItem = bucketItems[bucketIdx].levelItems[levelIdx];
				SetLevelItemMedal(levelItem, levelObject);
			}
		}
	}
	
	private BucketItem CreateBucketItem()
	{
		BucketItem bucketItem = (GameObject.Instantiate(bucketItemPrefab) as GameObject).GetComponent<BucketItem>();
		bucketItem.Visible = false;
		
		bucketItems.Add(bucketItem);
		return bucketItem;
	}
	
	private LevelItem CreateLevelItem()
	{
		LevelItem levelItem = (GameObject.Instantiate(levelItemPrefab) as GameObject).GetComponent<LevelItem>();
		levelItem.Visible = false;
		
		levelItems.Add(levelItem);
		return levelItem;
	}
	
	private GameObject CreateLevelSeparator()
	{
		GameObject levelSeparator = GameObject.Instantiate(levelSeparatorPrefab) as GameObject;
		levelSeparator.active = false;
		
		levelSeparators.Add(levelSeparator);
		return levelSeparator;
	}
	
	/// <summary>
	/// Projects the bounds renderer onto the HUD or main camera, clamps x to at least 0, and
	/// mirrors y: a rect at y 100 with height 200 on a 1080-pixel screen moves to y 780.
	/// </summary>
	private void CalculateViewportRectangle()
	{
		Camera mainCam = Utilities.IsGameLevel ? GameObject.Find("/HUD/HUDCamera").camera : Camera.main;
		Rect viewportPixelRect = Utilities.BoundsYZToScreenRect(boundsRenderer.bounds, mainCam);
		viewportPixelRect.x = Mathf.Max(0, viewportPixelRect.x);
		viewportPixelRect.y = Screen.height - (viewportPixelRect.y + viewportPixelRect.height);
		camera.pixelRect = viewportPixelRect;
		
		viewportRectangleCalculated = true;
	}
	
	private void Update()
	{		
		if(!inputEnabled)
			return;
		
		if(trackInput)
		{
			// A press resets the inertia and records where and when the gesture began, plus which
			// collider was under the pointer.
			if (Input.GetMouseButtonDown(0))
			{
				scrollVelocity = 0;
				lastPosition = Input.mousePosition.y;
				initialCollider = GetHitCollider();
				initialTime = Time.time;
				initialScrollPosition = lastPosition;
				mouseButtonDownObtained = true;
			}
			else if(Input.GetMouseButton(0))
			{
				if(!mouseButtonDownObtained)
				{
					scrollVelocity = 0;
					lastPosition = Input.mousePosition.y;
					initialCollider = GetHitCollider();
					initialTime = Time.time;
					initialScrollPosition = lastPosition;
					mouseButtonDownObtained = true;
				}
			}
			else if (Input.GetMouseButtonUp(0))
			{
				// The last frame's movement becomes the inertia velocity, limited to ±10 pixels
				// per frame.
				scrollVelocity = Mathf.Clamp(deltaPosition, -10f, 10f);
				
				timeTouchPhaseEnded = Time.time;
				
				// This is a click only if it starts and ends on the same non-null collider, lasts
				// under clickTimeThreshold, and travels under clickScrollPositionThreshold.
				// lastPosition still holds the previous frame's Y here.
				if(
					initialCollider == GetHitCollider() && 
					initialCollider != null && 
					Time.time - initialTime < clickTimeThreshold && 
					Mathf.Abs(lastPosition - initialScrollPosition) < clickScrollPositionThreshold
				)
				{
					// Climbs from the hit collider to its ancestor directly under levelListItemsT,
					// whose name is "bucket:level".
					SelectLevelItem(Utilities.FindParentThatIsChildOfOtherTransform(initialCollider.transform, levelListItemsT).name, true);
				}
				
				initialCollider = null;
				mouseButtonDownObtained = false;
				trackInput = false;
			}
			
			// Dragging the pointer up gives a positive delta, which lowers the camera and makes
			// the content follow the pointer.
			deltaPosition = Input.mousePosition.y - lastPosition;
			lastPosition = Input.mousePosition.y;
			ScrollPosition -= deltaPosition * scrollSpeedModifier;
		}
		
		// lerp grows from 0 at release to 1 after inertiaDuration. The velocity is lerped toward 0
		// again each frame, so the decay compounds: with a duration of 1, each frame half a second
		// after release halves it.
		float lerp = (Time.time - timeTouchPhaseEnded) / inertiaDuration;
        scrollVelocity = Mathf.Lerp(scrollVelocity, 0, lerp);
        ScrollPosition -= scrollVelocity * scrollSpeedModifier;
       	if (lerp >= 1.0f)
		{
            scrollVelocity = 0.0f;
		}    
	}
	
	private void OnGUI()
	{
		if(!inputEnabled)
			return;
		
		Event e = Event.current;
		
		if(e.type == EventType.ScrollWheel)
		{
			// Each wheel event scrolls by its vertical delta times scrollWheelSpeedModifier.
			ScrollPosition -= e.delta.y * scrollWheelSpeedModifier;
		}
	}
	
	/// <summary>
	/// Names that do not split into exactly two parts on ':' are ignored, and int.Parse throws on a
	/// part that is not an integer.
	/// </summary>
	private void SelectLevelItem(string levelItemName, bool notifyLevelSelect)
	{
		string[] parts = levelItemName.Split(new char[]{':'});
		
		if(parts.Length == 2)
		{
			int bucketIdx = int.Parse(parts[0]);
			int levelIdx = int.Parse(parts[1]);
			SelectLevelItem(bucketIdx, levelIdx, notifyLevelSelect, true);
		}
	}
	
	/// <summary>
	/// Out-of-range indices and locked items are ignored. Deselecting before restyling keeps only
	/// one item bold, and lastSelectedLevelItem is then replaced.
	/// </summary>
	private void SelectLevelItem(int bucketIdx, int levelIdx, bool notifyLevelSelect, bool playAudio)
	{
		if(bucketIdx < 0 || bucketIdx >= bucketItems.Count)
		{
			return;
		}
		
		BucketItem bucketItem = bucketItems[bucketIdx];
		if(levelIdx < 0 || levelIdx >= bucketItem.levelItems.Count)
		{
			return;
		}
		
		LevelItem levelItem = bucketItem.levelItems[levelIdx];
		if(levelItem.Locked)
		{
			return;
		}
		
		if(notifyLevelSelect)
			levelSelect.ChangeLevel(bucketIdx, levelIdx);

		if(playAudio)
			AudioManager.Singleton.Play(clickSound);
		
		DeselectLevelItem();
		levelItem.levelText.font = mySettings.boldFont;
		levelItem.levelTextRenderer.sharedMaterial = mySettings.boldBlackFontMaterial;
		Vector3 pos = levelItem.levelText.transform.localPosition;
		pos.x = mySettings.selectedTextPos;
		levelItem.levelText.transform.localPosition = pos;
		
		lastSelectedLevelItem = levelItem;
	}
	
	private void DeselectLevelItem()
	{
		if(lastSelectedLevelItem != null)
		{
			lastSelectedLevelItem.levelText.font = mySettings.normalFont;
			lastSelectedLevelItem.levelTextRenderer.sharedMaterial = mySettings.normalBlackFontMaterial;
			Vector3 pos = lastSelectedLevelItem.levelText.transform.localPosition;
			pos.x = mySettings.normalTextPos;
			lastSelectedLevelItem.levelText.transform.localPosition = pos;
		}
	}
	
	/// <summary>
	/// Maps the mouse into the list camera's viewport. With pixelRect yMax 600 and height 400, a
	/// mouse Y of 400 gives -200, then 1 - (-200 / -400) = 0.5, the vertical middle. The ray
	/// returns the first collider it hits on any layer.
	/// </summary>
	private Collider GetHitCollider()
	{
		Vector3 mousePos = Input.mousePosition;
		mousePos.x -= cam.pixelRect.xMin;
		mousePos.y -= cam.pixelRect.yMax;
		Vector3 viewportMousePos = new Vector3(
			mousePos.x / cam.pixelWidth, 
			1f - mousePos.y / -cam.pixelHeight, 
			0
		);
		Ray ray = cam.ViewportPointToRay(viewportMousePos);
		RaycastHit hit;
		Collider col = null;
		if(Physics.Raycast(ray, out hit))
		{
			col = hit.collider;
		}
		return col;
	}
	
	/// <summary>
	/// When drawn, scrolls only as far as needed to show the item's whole collider. With
	/// viewportHeight 10, scroll 0 and an item at y 7 with extent 1, its top 8 exceeds 5, so the
	/// scroll becomes 3, capped at topCamHeight. When not drawn, the item is centred.
	/// </summary>
	public override void ScrollToLevel(int bucketIdx, int levelIdx, bool selectLevel, bool playAudio)
	{
		if(bucketIdx < 0 || bucketIdx >= bucketItems.Count)
		{
			return;
		}
		
		BucketItem bucketItem = bucketItems[bucketIdx];
		if(levelIdx < 0 || levelIdx >= bucketItem.levelItems.Count)
		{
			return;
		}
		
		LevelItem levelItem = bucketItem.levelItems[levelIdx];

		if(selectLevel)
			SelectLevelItem(bucketIdx, levelIdx, false, playAudio);
		
		float extentsY = levelItem.itemCollider.bounds.extents.y;
		float yPos = levelItem.transform.position.y;
		
		if(!draw)
		{
			ScrollPosition = Mathf.Clamp(yPos, bottomCamHeight, topCamHeight);
		}
		else if(yPos + extentsY > scrollPosition + viewportHeight * 0.5f)
		{
			ScrollPosition = Mathf.Min(yPos + extentsY - viewportHeight * 0.5f, topCamHeight);
		}
		else if(yPos - extentsY < scrollPosition - viewportHeight * 0.5f)
		{
			ScrollPosition = Mathf.Max(yPos - extentsY + viewportHeight * 0.5f, bottomCamHeight);
		}
	}
	
	/// <summary>
	/// Zeroing the delta and recording the current Y keeps the first tracked frame from jumping.
	/// </summary>
	public override void ActivateInput()
	{
		if(InputEnabled)
		{
			if(!trackInput)
			{
				trackInput = true;
				deltaPosition = 0;
	        	lastPosition = Input.mousePosition.y;
			}
		}
	}
	
	/// <summary>
	/// Both indices must be valid for buckets and bucketItems, or the list indexers throw.
	/// </summary>
	public override void RefreshLastMedalAchieved(int selectedBucketIdx, int selectedLevelIdx)
	{
		LevelItem levelItem = bucketItems[selectedBucketIdx].levelItems[selectedLevelIdx];
		LevelObject levelObject = buckets[selectedBucketIdx].levelObjects[selectedLevelIdx];
		
		SetLevelItemMedal(levelItem, levelObject);
	}
	
	/// <summary>
	/// Medals are hidden in the IsMyBuckets view and for index -1. When Options.SnuggleEnabled is
	/// set, a last-achieved index of 3 is shown with material 6.
	/// </summary>
	private void SetLevelItemMedal(LevelItem levelItem, LevelObject levelObj)
	{
		if(LevelSelect.singleton.IsMyBuckets)
		{
			levelItem.medalRenderer.enabled = false;
			return;
		}
		
		int medalIdx = levelObj.LastAchievedMedalIdx;
		if(Options.SnuggleEnabled && medalIdx == 3)
			medalIdx = 6;
		
		if(medalIdx == -1)
		{
			levelItem.medalRenderer.enabled = false;
		}
		else
		{
			levelItem.medalRenderer.enabled = true;
			levelItem.medalRenderer.sharedMaterial = medalMaterials[medalIdx];
		}
	}
	
	public override void HideGUI(float offset)
	{
		
	}
	
	/// <summary>
	/// Hides every pooled object, then re-takes them in pool order, so bucket i and its levels
	/// always reuse the same instances.
	/// </summary>
	public override void SetBuckets(List<Bucket> _buckets)
	{
		buckets = _buckets;
		DeselectLevelItem();
		
		//Deactivate all items
		for(int i = 0; i < bucketItems.Count; ++i)
		{
			bucketItems[i].Visible = false;
		}
		for(int i = 0; i < levelItems.Count; ++i)
		{
			levelItems[i].Visible = false;
		}
		for(int i = 0; i < levelSeparators.Count; ++i)
		{
			levelSeparators[i].active = false;
		}

		if (levelListItemsT == null)
		{
			levelListItemsT = new GameObject("LevelListItems").transform;
			// The root sits one unit along this object's forward axis.
			levelListItemsT.position = t.position + t.forward;
		}
		
		if(!heightParamsCalculated)
		{
			CalculateHeightParams();
		}
		
		float posY = itemStartHeight;
		
		for(int i = 0; i < buckets.Count; ++i)
		{
			Bucket bucket = buckets[i];
			BucketItem bucketItem = NextBucketItem;
			bucketItem.levelItems.Clear();
			
			bucketItem.bucketText.font = mySettings.boldFont;
			bucketItem.bucketText.text = bucket.name;
			bucketItem.bucketTextRenderer.sharedMaterial = mySettings.boldWhiteFontMaterial;
			bucketItem.Visible = true;
			
			Transform tBucketItem = bucketItem.transform;
			
			tBucketItem.parent = levelListItemsT;
			tBucketItem.localPosition = new Vector3(0, posY, 0);
			
			// Headers of buckets without drawInLevelList add no gap, so their first level item
			// shares the header's Y.
			if(bucket.drawInLevelList)
			{
				posY -= mySettings.bucketItemGap;
			}
			
			for(int j = 0; j < bucket.levelObjects.Count; ++j)
			{
				LevelObject levelObj = bucket.levelObjects[j];
				LevelItem levelItem = NextLevelItem;
				
				levelItem.levelText.font = mySettings.normalFont;
				levelItem.levelText.text = Options.SnuggleEnabled ? levelObj.Name : levelObj.Name.Replace("Fuzzy", "Baby");
				levelItem.Locked = bucket.locked;
				levelItem.levelTextRenderer.sharedMaterial = mySettings.normalBlackFontMaterial;
				levelItem.Visible = true;
				
				SetLevelItemMedal(levelItem, levelObj);
				
				// This name is the key that SelectLevelItem and SnuggleChangeLevelNames parse or
				// search for.
				levelItem.name = i.ToString() + ':' + j.ToString();
				
				Transform tLevelItem = levelItem.transform;
				
				tLevelItem.parent = levelListItemsT;
				tLevelItem.localPosition = new Vector3(0, posY, 0);
				
				bucketItem.levelItems.Add(levelItem);
				
				// Each level takes levelItemGap, with its separator halfway down. With a gap of 2,
				// an item at 0 puts the separator at -1 and the next item at -2. The last level of
				// a bucket has no separator.
				posY -= mySettings.levelItemGap * 0.5f;
				
				if(j != bucket.levelObjects.Count - 1)
				{
					GameObject levelSeparator = NextLevelSeparator;
					levelSeparator.active = true;
					
					Transform tLevelSeparator = levelSeparator.transform;
					
					float posX = tLevelSeparator.localPosition.x;
					
					tLevelSeparator.parent = levelListItemsT;
					tLevelSeparator.localPosition = new Vector3(posX, posY, 0);
				}
				
				posY -= mySettings.levelItemGap * 0.5f;
			}
		}

		// For top 2 and viewport 10, a 30-unit list gives bottom min(2, -18) = -18. A 5-unit list
		// gives min(2, 7) = 2, so that list cannot scroll.
		float listHeight = itemStartHeight - posY;
		bottomCamHeight = Mathf.Min(topCamHeight, topCamHeight - listHeight + viewportHeight);
		
		if(Utilities.IsGameLevel)
		{
			levelListItemsT.rotation = Quaternion.Euler(Vector3.up * 90f);
		}
	}

	/// <summary>
	/// Finds each item by its "bucket:level" name, and leaves locked items' text as it is.
	/// </summary>
	public override void SnuggleChangeLevelNames()
	{
		for(int i = 0; i < buckets.Count; ++i)
		{
			Bucket bucket = buckets[i];
			for(int j = 0; j < bucket.levelObjects.Count; ++j)
			{
				LevelObject levelObj = bucket.levelObjects[j];

				Transform levelItemT = levelListItemsT.Find(i.ToString() + ':' + j.ToString());

				if (levelItemT != null)
				{
					LevelItem levelItem = levelItemT.GetComponent<LevelItem>();
					if(!levelItem.Locked)
					{
						levelItem.levelText.text = Options.SnuggleEnabled ? levelObj.Name : levelObj.Name.Replace("Fuzzy", "Baby");
					}
				}
			}
		}
	}

	private void CalculateHeightParams()
	{
		// topCamHeight keeps the camera centre at the top, while itemStartHeight is the view's top
		// edge less half a bucket header's height.
		float viewTop = cam.ViewportToWorldPoint(Vector3.one).y;
		float viewBottom = cam.ViewportToWorldPoint(Vector3.zero).y;
		viewportHeight = viewTop - viewBottom;
		topCamHeight = viewTop - viewportHeight * 0.5f;

		// A throwaway header instance is measured for its renderer height and then destroyed.
		GameObject temp = GameObject.Instantiate(bucketItemPrefab) as GameObject;
		viewTop -= Utilities.GetBoundsContainingRenderers(temp.GetComponentsInChildren<Renderer>()).size.y * 0.5f;
		itemStartHeight = viewTop;
		Destroy(temp);

		heightParamsCalculated = true;
	}

	/// <summary>
	/// Waits one second, turns drawing on, which also sizes the viewport on first use, then fades
	/// the items in.
	/// </summary>
	public override IEnumerator SlideIn(float offset, AnimationCurve curve)
	{
		yield return new WaitForSeconds(1);
		
		Draw = true;
		StartCoroutine(FadeIn());
	}
	
	/// <summary>
	/// Raises alpha linearly from 0 to 1 over half a second, then sets exactly 1, since the loop
	/// can end short of it.
	/// </summary>
	private IEnumerator FadeIn()
	{
		float startAlpha = 0;
		float endAlpha = 1;
		float currentAlpha = startAlpha;
		float startTime = Time.time;
		float duration = 0.5f;
		while(Time.time - startTime < duration)
		{
			currentAlpha = Mathf.Lerp(startAlpha, endAlpha, (Time.time - startTime) / duration);
			SetItemsAlpha(currentAlpha);
			yield return null;
		}

		SetItemsAlpha(endAlpha);
	}
	
	/// <summary>
	/// For each level of the last unlocked bucket, this scrolls it into view, unlocks it, spawns
	/// the unlock effect and plays a pop, 0.25 seconds apart. The last Play argument rises 1, 1.2,
	/// 1.4. Input is re-enabled at the end, or at once if no bucket is unlocked.
	/// </summary>
	public override IEnumerator AnimateUnlockNewLevels()
	{
		Bucket lastUnlockedBucket = levelSelect.GetLastUnlockedBucket();

		if(lastUnlockedBucket == null)
		{
			InputEnabled = true;
			yield break;
		}

		int lastUnlockedBucketIndex = levelSelect.GetLastUnlockedBucketIndex();
		
		for(int i = 0; i < lastUnlockedBucket.levelObjects.Count; ++i)
		{
			ScrollToLevel(lastUnlockedBucketIndex, i, false, true);
			
			LevelItem levelItem = bucketItems[lastUnlockedBucketIndex].levelItems[i];
			levelItem.Locked = false;
			// The same Fuzzy/Baby swap as SetBuckets.
			levelItem.levelText.text = Options.SnuggleEnabled ? buckets[lastUnlockedBucketIndex].levelObjects[i].Name : buckets[lastUnlockedBucketIndex].levelObjects[i].Name.Replace("Fuzzy", "Baby");
			
			Transform levelItemT = levelItem.transform;
			// The effect spawns 0.1 units against the item's forward axis, on the list layer so
			// the list camera renders it.
			Vector3 worldPos = levelItemT.position - (levelItemT.forward * 0.1f);
			GameObject fx = GameObject.Instantiate(unlockFX, worldPos, levelItemT.rotation) as GameObject;
			fx.layer = Layers.levelListLayer;
			
			AudioManager.Singleton.Play(popSound, false, 1, 1 + i * 0.2f);
			
			yield return new WaitForSeconds(0.25f);
		}
		
		InputEnabled = true;
	}
	
	/// <summary>
	/// Tints bucket backgrounds and text, lock icons of locked items, and visible medals. Level
	/// text and separators keep their colour. Reading Renderer.material gives each renderer its own
	/// material instance.
	/// </summary>
	private void SetFadeItemsColor(float color)
	{
		foreach(BucketItem bucketItem in bucketItems)
		{
			Material mat = bucketItem.bucketBgRenderer.material;
			Color col = mat.color;
			col.r = color;
			col.g = color;
			col.b = color;
			mat.color = col;
			
			mat = bucketItem.bucketTextRenderer.material;
			col = mat.color;
			col.r = color;
			col.g = color;
			col.b = color;
			mat.color = col;
		}
		
		foreach(LevelItem levelItem in levelItems)
		{
			if(levelItem.Locked)
			{
				Material mat = levelItem.lockRenderer.material;
				Color col = mat.color;
				col.r = color;
				col.g = color;
				col.b = color;
				mat.color = col;
			}
			
			if(levelItem.medalRenderer.enabled)
			{
				Material mat = levelItem.medalRenderer.material;
				Color col = mat.color;
				col.r = color;
				col.g = color;
				col.b = color;
				mat.color = col;
			}
		}
	}
	
	/// <summary>
	/// Sets alpha on every pooled object, hidden ones included, so items shown later keep the
	/// current alpha.
	/// </summary>
	private void SetItemsAlpha(float alpha)
	{
		foreach(BucketItem bucketItem in bucketItems)
		{
			Material mat = bucketItem.bucketBgRenderer.material;
			Color col = mat.color;
			col.a = alpha;
			mat.color = col;
			
			mat = bucketItem.bucketTextRenderer.material;
			col = mat.color;
			col.a = alpha;
			mat.color = col;
		}
		
		foreach(LevelItem levelItem in levelItems)
		{
			Material mat = levelItem.levelTextRenderer.material;
			Color col = mat.color;
			col.a = alpha;
			mat.color = col;
			
			if(levelItem.Locked)
			{
				mat = levelItem.lockRenderer.material;
				col = mat.color;
				col.a = alpha;
				mat.color = col;
			}
			
			if(levelItem.medalRenderer.enabled)
			{
				mat = levelItem.medalRenderer.material;
				col = mat.color;
				col.a = alpha;
				mat.color = col;
			}
		}

		foreach(GameObject go in levelSeparators)
		{
			Material mat = go.renderer.material;
			Color col = mat.color;
			col.a = alpha;
			mat.color = col;
		}
	}
	
	/// <summary>
	/// Serializable, so these layout values, fonts and materials are edited on the component.
	/// </summary>
	[System.Serializable]
	public class LevelListNewSettings
	{
		public float orthographicSize;
		public Font normalFont;
		public Font boldFont;
		public Material normalBlackFontMaterial;
		public Material boldBlackFontMaterial;
		public Material boldWhiteFontMaterial;
		public float normalTextPos;
		public float selectedTextPos;
		public float levelItemGap;
		public float bucketItemGap;
	}
}

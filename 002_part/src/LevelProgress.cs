/*
 * Slides a truck marker along a HUD bar as the car's z advances, places a marker per baby at its
 * relative z, and shows a one-time quote near the level end. GenerateProgressBar sets the length
 * and bar ends that Update uses; editor mode changes clear or rebuild the markers.
 */
using UnityEngine;

public class LevelProgress : MonoBehaviour {

	public static LevelProgress singleton;
	
	float updateTime = 0.1f; // The interval between updates of level progress.
	
	/// <summary>
	/// Float.MaxValue keeps progress near zero until GenerateProgressBar or UpdateLevelLength sets
	/// the real length.
	/// </summary>
	float levelLength = float.MaxValue; // Length in z
	
	float barBeginEndOffset = 0.5f;

	float barBegin; // z
	float barEnd; // z
	
	float endOfLevelProgress = 0.8f; // Value that we pass the Prince Muncho notification.

	float lastUpdateTime;

	public Transform truckPlane;
	public Transform car;
	
	public Renderer progressRenderer;

	[HideInInspector] public float levelProgress; // Progress in level
	
	public GameObject babyHUDPrefab;
		
	public Vector3 babyMarkerOffset;

	void Awake() {
		singleton = this;
	}

	// Use this for initialization
	void Start () {
		
		if(Utilities.IsGameLevel)
		{
			GenerateProgressBar();
		}
	
		if(Utilities.IsLevelEditor)
			LevelEditor.singleton.LevelEditorModeChanged += new LevelEditor.HandleLevelEditorModeChanged(HandleLevelEditorModeChanged);
	}

	private void HandleLevelEditorModeChanged(bool editModeEntered)
	{
		// Entering edit mode blocks the quote; leaving resets it so the next run can show it.
		notificationShown = editModeEntered;
		if (editModeEntered)
			ClearProgressBar();
		else
			GenerateProgressBar();
	}

	private void OnDestroy()
	{
		if(Utilities.IsLevelEditor && LevelEditor.singleton != null)
			LevelEditor.singleton.LevelEditorModeChanged -= new LevelEditor.HandleLevelEditorModeChanged(HandleLevelEditorModeChanged);
	}

	public void UpdateLevelLength()
	{
		levelLength = GameController.level.LevelLength;
	}

	public void GenerateProgressBar()
	{
		if(GameController.level == null)
			return;
		
		levelLength = GameController.level.LevelLength;
		
		// The bar runs from the renderer's high-z edge to its low-z edge, each pulled in by the
		// offset.
		barBegin = progressRenderer.bounds.max.z - barBeginEndOffset;
		barEnd = progressRenderer.bounds.min.z + barBeginEndOffset;

		Vector3 v = transform.position;
		v.z = barBegin;
		v.y = truckPlane.position.y;
		v.x -= 1;
		
		truckPlane.position = v;
		truckPlane.renderer.enabled = true;
		
		if (GameController.level.babies != null &&
		    GameController.level.babies.Count > 0) {
		for (int i = 0; i < GameController.level.babies.Count; i++) {
			Vector3 p = transform.position;
			p += babyMarkerOffset;
			
			// A baby at z 300 in a 1000-long level sits 30% of the way from barBegin to barEnd.
			float progress = GameController.level.babies[i].position.z / levelLength;
			p.z = Mathf.Lerp(barBegin, barEnd, progress);
			
			GameObject babyMarker = Instantiate(babyHUDPrefab, p, babyHUDPrefab.transform.rotation) as GameObject;
			
			babyMarker.transform.parent = transform;
		}
		}
	}
	
	public void ClearProgressBar()
	{
		for(int i = 0; i < transform.childCount; i++)
		{
			Transform markerT = transform.GetChild(i);
			
			if(markerT.name.Contains("baby"))
				Destroy(markerT.gameObject);
		}
	}
	
	private bool notificationShown = false;
	
	// Update is called once per frame
	void Update () {
		
		if(GameController.level == null || car == null)
			return;
		
		float deltaTime = Time.time - lastUpdateTime;
		
		if(deltaTime < updateTime)
			return;
		else { 
			// Keeps the overshoot: after 0.13 s, lastUpdateTime goes 0.03 s back, so the next
			// update comes 0.07 s later.
			lastUpdateTime = Time.time - (deltaTime - updateTime);
		}
		
		Vector3 v = truckPlane.position;
		
		levelProgress = car.position.z / levelLength;
		
		// Lerp clamps progress to [0,1], so the marker stops at either bar end.
		v.z = Mathf.Lerp(barBegin, barEnd, levelProgress);
		
		truckPlane.position = v;
		
		if(!notificationShown && levelProgress > endOfLevelProgress)
		{
			if(Options.SnuggleEnabled)
				GameGUIController.singleton.SayQuote("Zoo approaching!");
			else
				GameGUIController.singleton.SayQuote("Border approaching!");
			
			notificationShown = true;
		}
	}
}

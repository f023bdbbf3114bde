using UnityEngine;

public class Flag : MonoBehaviour {

	public Transform flagT;
	public Renderer flagPoleRenderer;
	public FireworkSpawner fireworkSpawner;
	public Transform maxFlagHeightTransform;
	
	
	private Vector3 flagStartingLocalPosition;
	private float flagTop;
	private float flagBottom;
	
	/// <summary>
	/// Bounds are read in Awake, before anything can move the pole.
	/// </summary>
	void Awake () {
		CalculateFlagBounds();
		
		flagStartingLocalPosition = flagT.localPosition;
	}
	
	void Start () {
		if(Utilities.IsLevelEditor) {
			// Handle resetting flag position in level editor event
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}
	
	void HandleLevelEditorModeChanged (bool editModeEntered) {
		if(editModeEntered) {
			//resetting flag position
			flagT.localPosition = flagStartingLocalPosition;
		}
	}
	
	void OnDestroy () {
		if(Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			// Unregister level editor event
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}
	
	void CalculateFlagBounds () {
		flagTop = flagPoleRenderer.bounds.max.y;
		flagBottom = flagPoleRenderer.bounds.min.y;
	}
	
	/// <summary>
	/// The first car hit ends the game, and EndGame disables game events, so later hits return
	/// early.
	/// </summary>
	void OnTriggerEnter (Collider aCollider) {
		if(!GameController.singleton.gameEventsEnabled) {
			return;
		}
		
		if(aCollider.gameObject.layer == Layers.carLayer) {
			GameController.singleton.EndGame();
			
			if(Utilities.IsLevelEditor) {
				// In the editor the pole can be moved between runs, so the bounds are read again
				// here before they are used for the fireworks and the raise height.
				CalculateFlagBounds();
			}
			
			// HeightPercent is not clamped and can exceed 1 or go negative; SpawnFireworks clamps
			// the resulting count.
			StartCoroutine(fireworkSpawner.SpawnFireworks(HeightPercent(aCollider.transform.position.y)));
			
			float hitHeight = aCollider.transform.position.y > flagTop ? flagTop : aCollider.transform.position.y;
			
			RaiseFlag(hitHeight);
		}
	}
	
	public void RaiseFlag (float hitHeight) {
		// The flag rises to 2 units above the hit point, capped at maxFlagHeightTransform;
		// ignoretimescale keeps the tween moving while time is slowed or stopped.
		float targetHeight = Mathf.Min(hitHeight + 2, maxFlagHeightTransform.position.y);
		
		Vector3 tarPos = new Vector3(flagT.position.x, targetHeight, flagT.position.z);
		
		iTween.MoveTo(flagT.gameObject, iTween.Hash("position", tarPos, "time", 2f, "ignoretimescale", true));
	}
	
	/// <summary>
	/// Maps a world y to a 0-1 fraction of the pole, e.g. bottom 0, top 10, y 5 gives 0.5; a
	/// zero-height pole divides by zero.
	/// </summary>
	float HeightPercent (float yHeight) {
		return (yHeight - flagBottom) / (flagTop - flagBottom);
	}
}

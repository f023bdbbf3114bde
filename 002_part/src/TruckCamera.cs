using UnityEngine;

/// <summary>
/// Follows the target (the car) from the side at offset, and backs away along the offset's x (the
/// camera looks along -x) by DesiredZoomOutFactor while the car is in the air.
/// </summary>
public class TruckCamera : MonoBehaviour {
	
	public Transform target;
	public Vector3 offset = new Vector3(40, 4, 10);
	
	/// <summary>
	/// How fast the camera catches up with the wanted position and zoom (a share per second).
	/// </summary>
	public float followSpeed = 5f;
	public float zoomSpeed = 1f;
	
	public float DesiredZoomOutFactor { get; set; }
	private float zoomOutFactor = 0;
	
	private Transform t;
	
	void Start() {
		t = transform;
		if(target != null) {
			t.position = target.position + offset;
		}
		if(Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}
	
	/// <summary>
	/// In the level editor the camera is LevelEditorCam's while editing; it follows the car in play mode.
	/// </summary>
	void HandleLevelEditorModeChanged(bool editModeEntered) {
		enabled = !editModeEntered;
	}
	
	void OnDestroy() {
		if(Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}
	
	void LateUpdate() {
		if(target == null) {
			return;
		}
		
		zoomOutFactor = Mathf.Lerp(zoomOutFactor, DesiredZoomOutFactor, Mathf.Clamp01(zoomSpeed * Time.deltaTime));
		
		Vector3 wantedPos = target.position + offset + Vector3.right * zoomOutFactor;
		t.position = Vector3.Lerp(t.position, wantedPos, Mathf.Clamp01(followSpeed * Time.deltaTime));
	}
}

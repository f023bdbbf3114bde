/*
 * Drives the main camera while the level editor is in edit mode. A two-finger pinch or the scroll
 * wheel moves the camera along world x, clamped to camZoomDistExtents, and a left-button drag pans
 * it in y and z. Initialize must run before any movement, since Update and OnGUI return early
 * while cam is null. The editor's mode-changed event enables or disables the component, sets both
 * pan and zoom flags, and on entering edit mode tweens the camera to startPos over 0.8 seconds.
 */
using UnityEngine;

public class LevelEditorCam : MonoBehaviour {
	
	private Camera cam;
	private GameObject camGO;
	private Transform camT;
	/// <summary>
	/// Fixed world position the camera tweens back to each time edit mode is entered.
	/// </summary>
	private Vector3 startPos = new Vector3(265.5339F, 10.5F, 45.55174F);
	
	public float smoothTime = 0.3F;
	public Vector3 offset = new Vector3(0, 25, -30);
	
	/// <summary>
	/// x is the lowest and y the highest camera x coordinate allowed by both pinch and scroll zoom.
	/// </summary>
	public Vector2 camZoomDistExtents = new Vector2(70, 540);
	public float camPanSensitivity;
	public float camZoomSpeed;
	public float camZoomSpeediPad;
	public bool invertPanDirection;
	public float gizmoScaleModifier = 1;
	
	private Vector2 lastMousePos;
	private Vector2 mouseDelta;
	
	private float lastFingersDistance;
	private float fingerDistDelta;
	
	private bool panEnabled;
	private bool zoomEnabled;
	
	public static LevelEditorCam singleton;
	
	// Use this for initialization
	private void Awake () {
		singleton = this;
	}
	
	// Use this for initialization
	private void Start () {
	
		lastMousePos = Input.mousePosition;
		// Needs LevelEditor.singleton to be set already when Start runs.
		LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
	}
	
	public void Initialize() {
		cam = Camera.main;
		camGO = cam.gameObject;
		camT = cam.transform;
	}

	void HandleLevelEditorModeChanged (bool editModeEntered)
	{
		// Disabling the component stops Update and OnGUI, so no pan or zoom input is read outside
		// edit mode.
		enabled = editModeEntered;
		
		TogglePanZoom(editModeEntered, editModeEntered);
		if(editModeEntered)
		{
			iTween.MoveTo(camGO, startPos, 0.8f);
		}
	}
	
	private void OnDestroy() {
		if(Utilities.IsLevelEditor  && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}
	
	// Update is called once per frame
	private void Update () {
		
		if(cam == null) {
			return;
		}
			
		// Recomputed every frame, so the pan flag given to TogglePanZoom lasts only until the next
		// Update; panning also needs the editor idle and a press that did not start on the HUD.
		panEnabled = LevelEditor.singleton.enabled && LevelEditor.singleton.state == LevelEditor.States.none && !LevelEditor.singleton.downClickedOnHUD;
		
		if(Input.touchCount == 2) {
			
			// Resetting the baseline when either finger lands makes the first pinch frame's delta
			// zero instead of a jump from a stale distance.
			if(Input.touches[0].phase == TouchPhase.Began || Input.touches[1].phase == TouchPhase.Began) {
				lastFingersDistance = Vector3.Distance(Input.touches[0].position, Input.touches[1].position);
			}
			
			Vector3 p1 = Input.touches[0].position;
			Vector3 p2 = Input.touches[1].position;
		 	float distance = Vector3.Distance(p1, p2);
			
			// Fingers moving closer give a positive delta that raises x: a distance falling from
			// 200 to 180 pixels with camZoomSpeediPad 0.5 adds 10 before clamping.
			fingerDistDelta = lastFingersDistance - distance;
			
			Vector3 camOffset = camT.position;
			camOffset.x += fingerDistDelta * camZoomSpeediPad;
			camOffset.x = Mathf.Clamp(camOffset.x, camZoomDistExtents.x, camZoomDistExtents.y);
			camT.position = camOffset;
			
			lastFingersDistance = distance;
			
		}
		else {
			if(panEnabled && Input.GetMouseButton(0)) {
				// On the press frame the delta below is zero, so the drag starts without a jump.
				if(Input.GetMouseButtonDown(0)) {
					lastMousePos = (Vector2)Input.mousePosition;
				}
				mouseDelta = lastMousePos - (Vector2)Input.mousePosition;
				if(invertPanDirection) {
					DragCamera(mouseDelta);
				}
				else {
					DragCamera(-mouseDelta);	
				}
			}
			
			if(Input.GetMouseButtonUp(0)) {
				panEnabled = false;
			}
			
			// Stored every frame, pressed or not, so each delta covers exactly one frame of
			// movement.
			lastMousePos = Input.mousePosition;
		}
	}
	
	/// <summary>
	/// Leaves x, the zoom axis, unchanged and scales pan speed by x times 0.002: at x 500 with
	/// sensitivity 1, a delta.x of 10 moves z by -10. The result is then clamped to z 0..5400 and y
	/// -275..275.
	/// </summary>
	private void DragCamera(Vector2 delta) {
		Vector3 camDelta = camT.position;
		camDelta.x = 0;
		camDelta.y = -delta.y * camPanSensitivity * (camT.position.x * 0.002f);
		camDelta.z = -delta.x * camPanSensitivity * (camT.position.x * 0.002f);
		camT.position += camDelta;
		
		Vector3 camPos = camT.position;
		camPos.z = Mathf.Clamp(camPos.z, 0, 5400);
		camPos.y = Mathf.Clamp(camPos.y, -275, 275);
		camT.position = camPos;
	}
	
	/// <summary>
	/// Scroll zoom is read from IMGUI events; positive wheel delta.y raises x, clamped to the same
	/// extents as pinch zoom.
	/// </summary>
	private void OnGUI() {
		if(cam == null) {
			return;
		}
		
		Event e = Event.current;
		
		if(zoomEnabled && e != null) {
			if(e.type == EventType.ScrollWheel) {
				Vector3 camPos = camT.position;
				camPos.x += e.delta.y * camZoomSpeed;
				camPos.x = Mathf.Clamp(camPos.x, camZoomDistExtents.x, camZoomDistExtents.y);
				camT.position = camPos;
			}
		}
	}
	
	public void TogglePanZoom(bool _panEnabled, bool _zoomEnabled) {
		panEnabled = _panEnabled;
		zoomEnabled = _zoomEnabled;
	}
}

using UnityEngine;

using ObtaNo;

/// <summary>
/// The phone picker beside ObtaNoWebDetection: an OnGUI window listing the phones found on the
/// network; choosing one connects it through the detection, "Keyboard" plays without a phone. It
/// shows the detection's fatal error (with a reconnect) or, while a device is being released, the
/// current message instead of the list.
/// </summary>
public class IphonesAvailable : MonoBehaviour {
	
	public string currentErr = string.Empty;
	public bool hasFatalError = false;
	public string fatalErrorMsg = string.Empty;
	public bool releasingDevice = false;
	
	private bool visible = false;
	private ObtaNoWebDetection detection;
	private Vector2 windowSize = new Vector2(300, 260);
	
	/// <summary>
	/// Opens the picker for detection with message as the current message; a call means the
	/// connection is up again, so a release in progress is over.
	/// </summary>
	public void show(ObtaNoWebDetection detection, string message) {
		this.detection = detection;
		currentErr = message;
		releasingDevice = false;
		visible = true;
	}
	
	public void hide() {
		visible = false;
	}
	
	void OnGUI() {
		if(!visible) {
			return;
		}
		
		GUI.BeginGroup(new Rect(Screen.width / 2 - windowSize.x / 2, Screen.height / 2 - windowSize.y / 2, windowSize.x, windowSize.y));
		GUI.Box(new Rect(0, 0, windowSize.x, windowSize.y), "Phones available");
		
		if(hasFatalError) {
			GUI.Label(new Rect(10, 30, windowSize.x - 20, 150), fatalErrorMsg);
			if(GUI.Button(new Rect(10, windowSize.y - 40, 120, 30), "Reconnect")) {
				detection.Reconnect();
			}
		}
		else if(releasingDevice) {
			GUI.Label(new Rect(10, 30, windowSize.x - 20, 150), currentErr);
		}
		else {
			float y = 30;
			if(currentErr != string.Empty) {
				GUI.Label(new Rect(10, y, windowSize.x - 20, 40), currentErr);
				y += 45;
			}
			foreach(BMDevice device in ObtaNo.Devices.DeviceStore.GetInstance().ToList()) {
				// The store also holds this game's own UnityDevice; only phones are listed.
				if(device is ObtaNo.Devices.TouchDevice) {
					if(GUI.Button(new Rect(10, y, windowSize.x - 20, 25), device.GetDeviceName())) {
						detection.ConnectDevice(device);
					}
					y += 30;
				}
			}
		}
		
		if(GUI.Button(new Rect(windowSize.x - 130, windowSize.y - 40, 120, 30), "Keyboard")) {
			detection.PlayOnline();
		}
		GUI.EndGroup();
	}
}

/*
 * Collects car controls once per frame and exposes them through the static CarAcceleration and
 * CarTilt getters. Update resets the values and reads either ObtaNoWebDetection.iphone or Unity
 * input axes, then sets inputGathered. LateUpdate clears that flag so the next frame reads again.
 * If a getter is called before this script's Update in a frame, the getter runs Update itself.
 * FixedUpdate low-pass filters the accelerometer and treats a large jump in z as a shake, which,
 * like the space key, fires an accrued rocket powerup.
 */
using UnityEngine;
using ObtaNo;

public class GameInput : MonoBehaviour {
	
	public Rect[] gasRects;
	public Rect[] brakeRects;
	public Rect[] gasRectsiPhone;
	public Rect[] brakeRectsiPhone;
	public Rect[] gasRectsiPhoneRetina;
	public Rect[] brakeRectsiPhoneRetina;
	public bool inputEnabled = true;
	public Rect carRect;
	private float carAcceleration;
	private float carTilt;
	
	public float shakeSensitivity = 1.1f;
	
	/// <summary>
	/// With 1/60 s updates and a 1 s kernel, the filter factor is about 0.0167, so each sample
	/// moves the smoothed value about 1.7% toward the new reading.
	/// </summary>
	private float LowPassKernelWidthInSeconds = 1.0f;
	private float AccelerometerUpdateInterval = 1.0f / 60.0f;
	
	private Vector3 lowPassValue = Vector3.zero;
	private float LowPassFilterFactor;
	
	private Vector3 IphoneAcc;
	private Vector3 IphoneDeltaAcc;
	
	/// <summary>
	/// True once this frame's input has been read. Update, LateUpdate and the static getters share
	/// it so input is read at most once per frame.
	/// </summary>
	private bool inputGathered = false;
	
	private Vector3 tempCarPosition;
	
	public static GameInput singleton;
	
	/// <summary>
	/// Used as the acceleration when ObtaNoWebDetection.iphone is present; nothing in this class
	/// assigns it.
	/// </summary>
	[HideInInspector]
	public int BMAcceleration;
	
	public static float CarAcceleration {
		get {
			if(singleton == null) {
				Debug.Log("No GameInput singleton found. Returning zero.");
				return 0f;
			} else if(!singleton.inputGathered) {
				singleton.Update();
			}
			return singleton.carAcceleration;
		}
	}
	
	public static float CarTilt {
		get {
			if(singleton == null) {
				Debug.Log("No GameInput singleton found. Returning zero.");
				return 0f;
			} else if(!singleton.inputGathered) {
				singleton.Update();
			}
			return singleton.carTilt;
		}
	}
	
	private void Awake() {
		singleton = this;
		LowPassFilterFactor = AccelerometerUpdateInterval / LowPassKernelWidthInSeconds;
	}
	
	private void Update() {
		if(inputGathered) {
			return;
		}
		
		ResetInputs();
		// With game events off, the inputs stay zero, and the flag is still set so the getters do
		// not re-run Update on every call.
		if(!GameController.singleton.gameEventsEnabled) {
			inputGathered = true;
			return;
		}
		
		GatherPCInput();
		
		inputGathered = true;
	}
	
	private void LateUpdate() {
		// While game events are off, the flag stays set, so Update keeps returning early and the
		// values stay zero until events resume.
		if(!GameController.singleton.gameEventsEnabled) {
			return;
		}
		inputGathered = false;
	}
	
	private void FixedUpdate() {
		if(!GameController.singleton.gameEventsEnabled) {
			return;
		}
		
		IphoneAcc = Input.acceleration;
		// Subtracting the smoothed value leaves only the sudden change; a z jump of at least
		// shakeSensitivity (1.1 by default) counts as a shake.
		IphoneDeltaAcc = IphoneAcc - LowPassFilter(IphoneAcc);
		
		if(Mathf.Abs(IphoneDeltaAcc.z) >= shakeSensitivity)
        {
            Activate();
        }
	}
	
	private void GatherPCInput() {
		
		if(!inputEnabled) {
			return;
		}
		
		if(ObtaNoWebDetection.iphone != null) {
			// Scales the y acceleration by -90; for example, y 0.5 gives a tilt of -45.
			carTilt = -1f * ObtaNoWebDetection.iphone.acceleration.y * 90.0f;
			carAcceleration = BMAcceleration;
		} else {
			carTilt = Input.GetAxis("CarTilt");
			carAcceleration = Input.GetAxisRaw("CarAcceleration");
		}
		
		if(Input.GetMouseButtonDown(0)) {
			// Mouse y counts up from the bottom of the screen, so it is flipped before testing
			// carRect, which is treated as measured from the top.
			Vector2 mousePos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			if(carRect.Contains(mousePos)) {
				CarTap();
			}
		}
		
		if(Input.GetKeyDown(KeyCode.Space)) {
			Activate();
		}
	}
	
	public void CarTap() {
		if(!GameController.singleton.gameEventsEnabled) {
			return;
		}
		
		if(CarUtil.singleton != null) {
			CarUtil.singleton.PlayHorn();
		}
	}
	
	public void Activate() {
		if(!GameController.singleton.gameEventsEnabled) {
			return;
		}
		
		// The rocket is looked up by scene path on every activation. With no such object, no
		// Rocket component or no accrued powerup, nothing happens.
		GameObject rocketObj = GameObject.Find("/Car/rocket");
		if(rocketObj != null) {
			Rocket rocket = rocketObj.GetComponent<Rocket>();
			if(rocket != null && rocket.powerup != null && rocket.powerup.powerupAccrued) {
				rocket.powerup.AttemptFirePowerup();
			}
		}
	}
	
	private void ResetInputs() {
		carAcceleration = 0.0f;
		carTilt = 0.0f;
	}
	
	private Vector3 LowPassFilter(Vector3 newSample){
        // Exponential moving average: each call moves lowPassValue a fixed fraction toward the new
        // sample.
        lowPassValue = Vector3.Lerp(lowPassValue, newSample, LowPassFilterFactor);
        return lowPassValue;
    }
}

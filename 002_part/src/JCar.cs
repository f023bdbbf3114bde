using UnityEngine;

/// <summary>
/// The drive train under JControlledCar: a front and a back wheel that feel the ground, a gearbox
/// (gear 0 is reverse) and a motor whose force pushes the body along its forward axis (+z). It has
/// no message methods of its own: JControlledCar calls HandleMotor from its FixedUpdate.
/// </summary>
public class JCar : MonoBehaviour {
	
	[System.Serializable]
	public class Wheel {
		public Transform transform;
		public bool floorcontact;
		public Vector3 startLocalPosition;
		public Quaternion startLocalRotation;
		public float spin;
		
		public Wheel(Transform t) {
			transform = t;
			startLocalPosition = t.localPosition;
			startLocalRotation = t.localRotation;
		}
	}
	
	public Transform wheelFR;
	public Transform wheelBR;
	public float wheelRadius = 0.5f;
	
	/// <summary>
	/// wheels[0] is the front wheel, wheels[1] the back one.
	/// </summary>
	[HideInInspector] public Wheel[] wheels;
	
	public AudioSource audioSource;
	
	/// <summary>
	/// The largest push the ground gave a wheel since the car last reset it (JControlledCar does,
	/// each frame): mass times the upward change of velocity over the fixed step.
	/// </summary>
	[HideInInspector] public float greatestWheelHitForce = 0;
	
	/// <summary>
	/// Gear 0 is reverse (a negative ratio), 1 to 5 go forward.
	/// </summary>
	public float[] gearRatios = { -4f, 4f, 2.8f, 2f, 1.5f, 1.2f };
	public float differentialRatio = 3.6f;
	public float motorTorque = 200f;
	public float minRPM = 800f;
	public float maxRPM = 6000f;
	public float brakeDeceleration = 15f;
	
	public int currentGear = 1;
	private float motorRPM;
	private float lastVelocityY = 0;
	
	public int CurrentGear {
		get { return currentGear; }
	}
	
	public float MotorRPM {
		get { return motorRPM; }
	}
	
	void Awake() {
		wheels = new Wheel[] { new Wheel(wheelFR), new Wheel(wheelBR) };
		motorRPM = minRPM;
	}
	
	public void ShiftUp() {
		if(currentGear < gearRatios.Length - 1) {
			currentGear++;
		}
	}
	
	public void ShiftDown() {
		if(currentGear > 0) {
			currentGear--;
		}
	}
	
	/// <summary>
	/// One fixed step of driving: feels the ground under each wheel, then either brakes or lets the
	/// motor push in the current gear (only with a wheel on the ground), and turns the wheels.
	/// </summary>
	public void HandleMotor(float throttle, bool brake) {
		Rigidbody rb = rigidbody;
		Transform t = transform;
		Vector3 forward = t.forward;
		float forwardSpeed = Vector3.Dot(rb.velocity, forward);
		int groundMask = (1 << Layers.groundLayer) | (1 << Layers.obstacleLayer);
		
		bool anyContact = false;
		foreach(Wheel wheel in wheels) {
			RaycastHit hit;
			wheel.floorcontact = Physics.Raycast(new Ray(wheel.transform.position, -t.up), out hit, wheelRadius + 0.1f, groundMask);
			anyContact |= wheel.floorcontact;
		}
		
		// A landing shows as the ground taking away the downward speed in one step.
		float hitForce = rb.mass * (rb.velocity.y - lastVelocityY) / Time.fixedDeltaTime;
		if(anyContact && hitForce > greatestWheelHitForce) {
			greatestWheelHitForce = hitForce;
		}
		lastVelocityY = rb.velocity.y;
		
		float gearRatio = gearRatios[currentGear] * differentialRatio;
		float wheelRPM = forwardSpeed / (2f * Mathf.PI * wheelRadius) * 60f;
		motorRPM = Mathf.Max(minRPM, Mathf.Abs(wheelRPM * gearRatio));
		
		if(anyContact) {
			if(brake) {
				float slowBy = Mathf.Min(Mathf.Abs(forwardSpeed), brakeDeceleration * Time.fixedDeltaTime);
				rb.velocity -= forward * Mathf.Sign(forwardSpeed) * slowBy;
			}
			else {
				// The motor's torque falls away towards maxRPM, which bounds the speed in each gear.
				float torque = motorTorque * Mathf.Clamp01(1f - motorRPM / maxRPM);
				float force = throttle * torque * gearRatio / wheelRadius;
				rb.velocity += forward * (force / rb.mass * Time.fixedDeltaTime);
			}
		}
		
		foreach(Wheel wheel in wheels) {
			wheel.spin += forwardSpeed / wheelRadius * Mathf.Rad2Deg * Time.fixedDeltaTime;
			wheel.transform.localRotation = wheel.startLocalRotation * Quaternion.AngleAxis(wheel.spin, Vector3.right);
		}
		
		// The engine sound rises from the idle pitch 0.7 with the revs.
		audioSource.pitch = 0.7f + motorRPM / maxRPM;
	}
	
	/// <summary>
	/// Puts the wheels back as they were built, off the ground, with no landing remembered.
	/// </summary>
	public void ResetWheels() {
		foreach(Wheel wheel in wheels) {
			wheel.transform.localPosition = wheel.startLocalPosition;
			wheel.transform.localRotation = wheel.startLocalRotation;
			wheel.spin = 0;
			wheel.floorcontact = false;
		}
		greatestWheelHitForce = 0;
		lastVelocityY = 0;
	}
}

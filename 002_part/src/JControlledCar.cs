using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class JControlledCar : JCar
{
  
  public ParticleEmitter carExhaust;

  public float tilt;
  
  public float tiltSensitivity;

  public float tiltDeadZone;
  
  public float shiftDownRPM = 1500;

	public float shiftUpRPM = 2700;
  
  /// <summary>
  /// The timer counting how long there's been no contact.
  /// </summary>
  float noContactDuration = 0;
  
  /// <summary>
  /// The minimum time that is required to pass before the character is considered
  ///  to be in-flight.
  /// </summary>
  float noContactStartTimeThreshold = 0.2f;

  /// <summary>
  /// The threshold height of the on-ground height at the character's position. If the
  /// character is higher above the ground than this threshold, it is considered
  ///  to be in-flight.
  /// </summary>
  float noContactHeightThreshold = 0.5f;
  
  /// <summary>
  /// Is the car is currently in in-flight mode?
  /// </summary>
  public bool inFlight = false;
  
  /// <summary>
  /// Is the character is currently in no-contact mode?
  /// </summary>
  public bool noContact = false;

  /// <summary>
  /// The truck camera used to focus the camera on particular points.
  /// </summary>
  public TruckCamera truckCam;
  
  public Transform wheelShineBack;
  public Transform wheelShineFront;
  
  public float acceleration;
  public Vector2 accelerationMinMax;
  
  /// <summary>
  /// Transform of the car for low-cost access to the game object's transform
  /// component.
  /// </summary>
  Transform t;

  /// <summary>
  /// Rigidbody of the car for low-cost access to the game object's rigidbody
  /// component.
  /// </summary>
  Rigidbody rb;

  /// <summary>
  /// Current gear of the car.
  /// </summary>
  public int gear = 0;

  /// <summary>
  /// Current brake token
  /// </summary>
  bool brake = false;
  
  float wheelieDist = 0;
  float wheelieStartPos = 0;
  
  float angularCounter = 0;
  Quaternion lastRotation;

  /// <summary>
  /// The starting position for the car.
  /// </summary>
  private Vector3 carStartingPos;

  /// <summary>
  /// The starting rotation for the car.
  /// </summary>
  private Quaternion carStartingRot;
  
  void Start()
  {
    t = transform;
    rb = rigidbody;
    
    // Caps the spin rate at 2 rad/s, which bounds how fast tilt torque can rotate the truck.
    rb.maxAngularVelocity = 2f;
    
    wheelShineFront.position = wheelFR.position;
    wheelShineBack.position = wheelBR.position;
    
    carStartingPos = t.position;
    carStartingRot = t.rotation;
    
    if (Utilities.IsLevelEditor)
      LevelEditor.singleton.LevelEditorModeChanged += new LevelEditor.HandleLevelEditorModeChanged(HandleLevelEditorModeChanged);
    else
      StartCoroutine(FadeInCarAudio());
  }

	private IEnumerator FadeInCarAudio() {
		// Rises 0.1 per second, so fading from 0 to 0.2 takes about 2 seconds.
		while (audioSource.volume < 0.2f) {
      audioSource.volume += Time.deltaTime * 0.1f;
      yield return null;
    }
		audioSource.volume = 0.2f;
	}

  private void HandleLevelEditorModeChanged(bool editModeEntered)
  {
    if (editModeEntered) {
      // Velocities are zeroed only while the body is still dynamic, before it is switched to
      // kinematic.
      if (!rb.isKinematic) {
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
      }
      t.position = carStartingPos;
      t.rotation = carStartingRot;
      ResetWheels();
			StartCoroutine(FadeOutEngineVolume());
      rb.isKinematic = true;
    }
    else {
      StartCoroutine(CarVolumeUp());
      rb.isKinematic = false;
      // Wakes the body so physics resumes at once after leaving edit mode.
      rb.WakeUp();
    }
    
    // Disabling the component stops Update and FixedUpdate from driving the car during edit mode.
    enabled = !editModeEntered;
  }

	public IEnumerator CarVolumeUp() {
	while(true) {
		if(audioSource.volume > 0.2f)
			break;
		audioSource.volume += Time.deltaTime;
		yield return null;
	}
	}

  private void OnDestroy()
  {
    // Removing a new delegate works because C# delegates compare equal by target and method.
    if (Utilities.IsLevelEditor && LevelEditor.singleton != null)
      LevelEditor.singleton.LevelEditorModeChanged -= new LevelEditor.HandleLevelEditorModeChanged(HandleLevelEditorModeChanged);
  }

	private IEnumerator FadeOutEngineVolume() {
		while(true) {
			audioSource.pitch -= Time.deltaTime;
			
			if(audioSource.pitch < 0.7f)
				audioSource.pitch = 0.7f;
			
			audioSource.volume -= Time.deltaTime;
			
			if(audioSource.volume < 0.03f)
				audioSource.volume = 0.03f;
			
			// The exit checks sit just above the clamp floors (0.7 and 0.03), so the loop ends
			// once both values have been clamped.
			if(audioSource.pitch < 0.71f && audioSource.volume < 0.031f) {
				yield break;
			}
		yield return null;
		}
	}

	public AudioClip[] impacts;
	public AudioClip[] impactsGround;
	
	public float impactThresh = 2000;
	public float impactThreshHigh = 4000;
	
	private bool canPlayWheelHitSounds = true;

	private float AverageList(List<float> list) {
		float tot = 0;
		for(int i = 0; i < list.Count; i++) {
			tot += list[i];
		}
	return tot/list.Count;
	}

	public List<float> wheelForceValues = new List<float>();

	// Update is called once per frame
	void Update()
	{
		// The input is scaled by the larger bound magnitude and then clamped, so each direction
		// can have its own limit: with bounds (-5, 10), an input of 1 gives 10 and an input of -1
		// gives -10, which is clamped to -5.
		acceleration = Mathf.Clamp(GameInput.CarAcceleration * Mathf.Max(Mathf.Abs(accelerationMinMax.x), Mathf.Abs(accelerationMinMax.y)), accelerationMinMax.x, accelerationMinMax.y);
		
		tilt = GameInput.CarTilt;

		wheelShineFront.position = wheelFR.position;
		wheelShineBack.position = wheelBR.position;
		
		// stores the average wheel hit force over a couple of frames,
		// because sometimes the wheel hit force goes from like 2000 to 7000 to 2000 in single frames.
		float averageForceBefore = AverageList(wheelForceValues);
		
		// The rise from the average before this frame's sample to the average after it measures how
		// much the newest force raised the four-frame average. On the first frame the list is empty,
		// so 0/0 gives NaN and no sound can trigger.
		wheelForceValues.Insert(0, greatestWheelHitForce); 
		
		if(wheelForceValues.Count > 4)
			wheelForceValues.RemoveAt(4);
		
		float averageForceAfter = AverageList(wheelForceValues);

		// A sound plays once per rising spike. At least one frame below the threshold must pass
		// before another impact sound can play.
		if(averageForceAfter - averageForceBefore > impactThresh && canPlayWheelHitSounds)
		{
			canPlayWheelHitSounds = false;
			
			float soundVolume = 0.2f;
			// For example, a rise of 3000 gives 0.2 + 0.18 = 0.38. The volume reaches the 0.5 cap
			// at a rise of 5000.
			soundVolume += Mathf.Abs(averageForceAfter-averageForceBefore)*0.00006f;
			
			AudioManager.Singleton.Play(impacts[UnityEngine.Random.Range(0, impacts.Length)], Mathf.Clamp(soundVolume, 0.2f, 0.5f));
			
			// Above the high threshold, a ground impact sound is layered on top of the regular
			// one.
			if(averageForceAfter-averageForceBefore > impactThreshHigh)
			AudioManager.Singleton.Play(impactsGround[UnityEngine.Random.Range(0, impactsGround.Length)]);
		}
		else
			canPlayWheelHitSounds = true;

		// Reset to 0
		greatestWheelHitForce = 0;

		// Evaluate grounding
		noContact = true;
		foreach(var wheel in wheels)
		{
			if(wheel.floorcontact)
			{
				noContact = false;
				break;
			}
		}
		
		if(inFlight)
		{
			if(!noContact)
			{
				// No longer in the air, reset the desired values.
				inFlight = false;
				
				truckCam.DesiredZoomOutFactor = 0;
			}
			else {
				RaycastHit hit;
				int layerMask = 1 << Layers.groundLayer;
				
				if(Physics.Raycast(new Ray(t.position, Vector3.down), out hit, Mathf.Infinity, layerMask))
				{
					// While airborne, the camera zooms out to 1.2 times the height above ground: 2
					// units up gives 2.4. At or below 0.5 units it gives 0.
					truckCam.DesiredZoomOutFactor = (hit.distance > noContactHeightThreshold ? hit.distance * 1.2f : 0);
				}
			}
		}
		else if(noContact)
		{
			// Bump the duration counter
			noContactDuration += Time.deltaTime;

			RaycastHit hit;
			int layerMask = 1 << Layers.groundLayer;

			// Both conditions must hold before the car counts as in flight: more than 0.2 s
			// without contact and more than 0.5 units of clearance. Short bumps never count.
			if(Physics.Raycast(new Ray(t.position, Vector3.down), out hit, Mathf.Infinity, layerMask) && noContactDuration > noContactStartTimeThreshold && hit.distance > noContactHeightThreshold)
			{
				// The car has been in no-contact mode for long enough that we can presume it's in-flight.
				inFlight = true;
			}
		}
		else
		{
			// Reset the no contact duration counter, this instance could be a fluke or jump
			noContactDuration = 0;
		}
		
		if(!wheels[0].floorcontact && wheels[1].floorcontact)
			wheelieDist = transform.position.z - wheelieStartPos;
			
		if(wheels[0].floorcontact && wheels[1].floorcontact)
		{
			// The achievement value is the floored distance, so 123.7 is reported as 123.
			if(wheelieDist > 100) {
				Achievement.singleton.EarnAchievement(AchievementTypes.longWheelieAchievement, Mathf.FloorToInt(wheelieDist));
			}
			
			wheelieDist = 0;
			wheelieStartPos = transform.position.z;
		}
		
		// Check if the truck is below the fallback height, if so, kill it
		if(GameController.singleton.gameEventsEnabled)
		{
			if(t.position.y < GameController.singleton.deathHeight)
			{
				GameController.singleton.ShowDeathMenu();
			}
		}
		
		if(inFlight)
		{
			// Degrees turned are summed frame by frame while airborne. On landing, 320 or more
			// counts as one flip, a little under a full turn.
			float delta = Quaternion.Angle(rb.rotation, lastRotation);
			angularCounter += delta;
			lastRotation = rb.rotation;
		}
		else {
			// The counter is cleared on landing whether or not a flip was awarded, so rotation
			// never carries into the next jump.
			if(Mathf.Abs(angularCounter) >= 320)
			{
				if(GameController.singleton.gameEventsEnabled)
					Achievement.singleton.EarnAchievement(AchievementTypes.flipAchievement, 1);
				
				angularCounter = 0;
			}
			else {
				angularCounter = 0;
			}
			lastRotation = rb.rotation;
		}
	}

	void FixedUpdate()
	{
		float velocity = rb.velocity.z;

		// Braking happens when the input opposes the current motion. Gear 0 acts as reverse, so
		// there the signs are swapped.
		brake = (acceleration < 0 && velocity > 0.1f && CurrentGear != 0) || (acceleration > 0 && velocity < -0.1f && CurrentGear == 0);

		float throttle = acceleration;
		
		// At a standstill, reverse input in gear 1 drops to gear 0 and forward input in gear 0
		// goes up to 1. Otherwise, RPM decides, and the gap between 1500 and 2700 keeps the car
		// from shifting back and forth.
		if(CurrentGear == 1 && acceleration < 0 && !brake)
	       ShiftDown();
		else if(CurrentGear == 0 && acceleration > 0 && !brake)
	       ShiftUp();
		else if(MotorRPM > shiftUpRPM && acceleration > 0)
	       ShiftUp();
		else if(MotorRPM < shiftDownRPM && CurrentGear > 1)
	       ShiftDown();
	    
	    // In reverse gear the input is negated, so pulling back drives the truck backwards.
	    if(CurrentGear == 0)
	       throttle = -acceleration;
	    
	    HandleMotor(throttle, brake);
		
		
		// Rotate the truck
		if(Utilities.platform == Platform.iPad || Utilities.platform == Platform.iPhone || Utilities.platform == Platform.iPhoneRetina)	// iPad
		{
			RotateTo();
		}
		else if(ObtaNoWebDetection.iphone != null) {
			RotateTo();
		}
		else
		{
			AdditiveRotate();
		}
		
		// With zero acceleration, emission is 3 times a random value in [0, 2), giving 0–6. The
		// minimum emission is always half the maximum.
		float smokeEmitStrength = Mathf.Max(0, (acceleration * 60 + 3) * UnityEngine.Random.Range(0f, 2f));
		float smokeSizeStrength = Mathf.Max(0, acceleration * 0.7f + 1.2f);
		
		if(Utilities.platform == Platform.iPhone) // don't know why, but the particle effect doesn't look the same as in the other iPhones :(
			smokeEmitStrength *= 0.35f ; 
		
		carExhaust.maxEmission = smokeEmitStrength;
		carExhaust.minEmission = smokeEmitStrength/2;
		carExhaust.minSize = smokeSizeStrength*0.7f;
		carExhaust.maxSize = smokeSizeStrength;
	}
	
	void AdditiveRotate()
	{	
		rb.AddTorque(tilt * tiltSensitivity, 0, 0, ForceMode.Acceleration);
	}
	
	void RotateTo()
	{
		// Calculate the damper torque on the current angle against the wanted angle
		float delta = Mathf.DeltaAngle(rb.rotation.eulerAngles.x, tilt);
		delta = delta - (0.5f * delta);
		
		rb.AddTorque(delta * tiltSensitivity * 0.025f, 0, 0, ForceMode.Acceleration);
		
		// Dampen the currents if we're close to the wanted angle
		float derivativeRotation = rb.angularVelocity.x;

		const float stiffness2 = 0.06f;
		// Extra damping applies only while the halved delta is between 3 and 20 degrees.
		if(delta > 3 && delta < 20)
			rb.AddTorque(-delta * tiltSensitivity * derivativeRotation * stiffness2, 0, 0, ForceMode.Acceleration);
	}
	
	/// <summary>
	/// Changes the car acceleration at run-time by a value and optionally reduces the car to 1st gear.
	/// </summary>
	/// <param name="amount">The value the acceleration should be multiplied or divided by.</param>
	/// <param name="multiply">True if the acceleration should be multiplied, false for division.</param>
	public void ChangeCarAccelerationByFactor(float amount, bool multiply)
	{
		if(multiply) {
			accelerationMinMax *= amount;
			currentGear = 5; // So that you don't start in high gears, creating heaps of friction
		}
		else accelerationMinMax /= amount;
	}
}

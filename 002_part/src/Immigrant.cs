/*
 * Models one immigrant as a physics body that dies after falling below the level's death height or
 * staying still too long. It also dies when, outside the cargo, it touches ground, an obstacle,
 * TNT or a dead immigrant. It registers with the ImmigrantManager singleton in Awake and reports
 * each death there. Dying also plays a scream and drops the joint's angular drive so the body goes
 * limp. ToggleInCargoPhysics switches between the held-in-cargo setup (a downward force plus a
 * spring drive) and free flight, and times the flight for an achievement. Entering level-editor
 * edit mode puts the immigrant back at its start pose and freezes it.
 */
using UnityEngine;

public class Immigrant : MonoBehaviour {

	private static float downwardStayForce = 8.0f;							//	Force that pushes immigrants down to keep them on the ground
	/// <summary>
	/// Spring and damper for the joint's angular X drive while the immigrant is in the cargo.
	/// </summary>
	private static float activeSpringForce = 0.4f;
	private static float activeSpringDampening = 0.1f;
	
	private Vector3 startingPosition;
	private Quaternion startingRotation;
	
	public bool alive = true;

	public int audioIdx;

	public bool isInCargo = true;
	
	protected Transform t;
	protected Rigidbody rb;
	
	/// <summary>
	/// Still time, accumulated in steps of updateTime.
	/// </summary>
	private float timeAliveAndNotMoving = 0f;
	private float updateTime = 0.1f;
	private float lastUpdateTime;
	
	[HideInInspector]
	public float timeLeftCargo = float.MaxValue; //	When did the immigrant leave the cargo trailer?
	
	// Used to play screams less often on iphone
	private float timeGap = 0f;
	
	private void Awake() {
		// Works even before the manager's own Awake, because the Singleton getter falls back to
		// FindObjectOfType.
		ImmigrantManager.Singleton.RegisterImmigrant(this);
		t = transform;
		rb = rigidbody;
		// This start pose is what entering edit mode restores.
		startingPosition = t.position;
		startingRotation = t.rotation;
	}
	
	private void Start() {
		if (Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;	
		}
	}
	
	protected virtual void HandleLevelEditorModeChanged (bool editModeEntered)
	{
		// Edit mode resets pose, velocities and alive, and makes the body kinematic so physics
		// leaves it in place. Leaving edit mode re-enables physics and wakes the body.
		if (editModeEntered) {
			t.position = startingPosition;
			t.rotation = startingRotation;
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
			alive = true;
			rb.isKinematic = true;
		} else {
			rb.isKinematic = false;
			rb.WakeUp();
		}
	}
	
	private void OnDestroy() {
		if (Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;	
		}
	}
	
	private void Update() {
		if(!GameController.singleton.gameEventsEnabled) {
			return;
		}
		
		float timeSinceLastUpdate = Time.time - lastUpdateTime;
		
		if(timeSinceLastUpdate < updateTime) {
			return;
		}
		
		// Carrying the overshoot keeps a steady 0.1 s cadence. For example, with a last check at
		// 1.00 and the current time 1.13, lastUpdateTime becomes 1.10, so the next check is due at
		// 1.20.
		lastUpdateTime = Time.time - (timeSinceLastUpdate - updateTime);
		
		if(alive) {
			if(t.position.y < GameController.singleton.deathHeight) {
				Die();
			}
		}
		
		if(alive) {
			// Only a near-zero squared speed counts as still; any motion resets the counter.
			if(Mathf.Approximately(rb.velocity.sqrMagnitude, 0f)) {
				// Adds the check interval, so it dies at the first still check after 0.3 s, at any
				// frame rate.
				timeAliveAndNotMoving += updateTime;
				if(timeAliveAndNotMoving > 3 * updateTime) {
					Die();
				}
			} else {
				timeAliveAndNotMoving = 0f;
			}
		}
	}
	
	private void OnCollisionEnter(Collision aCollision) {
		HandleCollision(aCollision);
    }
	
	/// <summary>
	/// Shared by OnCollisionEnter and available to subclasses. Contact with ground, obstacle, TNT
	/// or a dead immigrant kills only when the immigrant is alive and outside the cargo.
	/// </summary>
	protected void HandleCollision(Collision aCollision) {

		if(!alive) {
			return;
		}
		
		if(!GameController.singleton.gameEventsEnabled) {
			return;
		}
		
		if(aCollision.gameObject.layer == Layers.groundLayer || aCollision.gameObject.layer == Layers.obstacleLayer ||
			aCollision.gameObject.layer == Layers.TNTLayer)
		{
			if(alive && !isInCargo) {
				Die();
			}
		} else if(aCollision.gameObject.layer == Layers.immigrantLayer) {
			Immigrant immigrant = aCollision.gameObject.GetComponent<Immigrant>();
			if(!immigrant.alive && alive && !isInCargo) {
				Die();
			}
		}
	}
	
	private void OnCollisionStay(Collision aCollision) {
		
		if(!alive) {
			return;
		}
		
		if(!GameController.singleton.gameEventsEnabled) {
			return;
		}
		
		// Checking on stay as well means an immigrant already touching another one dies as soon as
		// that one dies.
		if(aCollision.gameObject.layer == Layers.immigrantLayer){
			Immigrant immigrant = aCollision.gameObject.GetComponent<Immigrant>();
			if(!immigrant.alive && alive && !isInCargo) {
				Die();
			}
		}
	}
	
	private void Die() {
		//	We're sometimes calling Die once too often, not sure why, so let's just
		//	prevent that.
		if(alive) {
			
			// On iPhone, the scream is skipped when any death within the last 0.3 s set the shared
			// time. Elsewhere timeGap stays 0.
			if(Utilities.platform == Platform.iPhone) {
				timeGap = 0.3f;
			}
			
			if(Time.time - ImmigrantManager.Singleton.lastCollisionAudioTime > timeGap) {
				ImmigrantManager.Singleton.PlayRandomScreamClip(this);
			}
			
			alive = false;
			
			JointDrive jDrive = GetComponent<ConfigurableJoint>().angularXDrive;
			// Removing the angular drive lets the body go limp.
			jDrive.mode = JointDriveMode.None;
			GetComponent<ConfigurableJoint>().angularXDrive = jDrive;
			// Called after alive is cleared, because the manager's all-dead check reads every
			// immigrant's alive flag.
			ImmigrantManager.Singleton.ImmigrantDied(this);
			ImmigrantManager.Singleton.lastCollisionAudioTime = Time.time;
		} else {
			Debug.Log("Die called when immigrant was already dead - " + Time.time);
		}
	}

	public void ToggleInCargoPhysics(bool inCargo) {
		
		isInCargo = inCargo;
		
		ConstantForce constForce = GetComponent<ConstantForce>();
		ConfigurableJoint cj = GetComponent<ConfigurableJoint>();
		if(inCargo) {
			// In the cargo, a downward force of 8 and a position spring keep the body settled and
			// upright.
			constForce.force = new Vector3(0f, -downwardStayForce, 0f);
			JointDrive jDrive = cj.angularXDrive;
			jDrive.mode = JointDriveMode.Position;
			jDrive.positionSpring = activeSpringForce;
			jDrive.positionDamper = activeSpringDampening;
			cj.angularXDrive = jDrive;

			// For example, leaving at 10.0 s and landing back at 14.0 s gives 4.0 s, which is
			// above 3.5, so High Flier is earned.
			float inAirTime = Time.time - timeLeftCargo;
			if(inAirTime > 3.5f) {
				print ("High Flier! Time in air: " + inAirTime);
				Achievement.singleton.EarnAchievement(AchievementTypes.highFlier, 1);
			}
		} else {
			constForce.force = Vector3.zero;
			JointDrive jDrive = cj.angularXDrive;
			jDrive.mode = JointDriveMode.None;
			cj.angularXDrive = jDrive;

			// Stamped on leaving the cargo and read when the immigrant next returns.
			timeLeftCargo = Time.time;
		}
	}
}

using UnityEngine;

/// <summary>
/// The rocket's charge: it builds up over rechargeTime seconds of play, and a charged powerup fires
/// the rocket once, then charges again.
/// </summary>
public class RocketPowerup : MonoBehaviour {
	
	public Rocket rocket;
	public float rechargeTime = 10f;
	
	[HideInInspector] public bool powerupAccrued = false;
	private float chargeStartTime = 0;
	
	void Start() {
		chargeStartTime = Time.time;
	}
	
	void Update() {
		if(!powerupAccrued && Time.time - chargeStartTime >= rechargeTime) {
			powerupAccrued = true;
		}
	}
	
	/// <summary>
	/// Fires the rocket if the powerup is charged; otherwise nothing happens.
	/// </summary>
	public void AttemptFirePowerup() {
		if(!powerupAccrued) {
			return;
		}
		powerupAccrued = false;
		chargeStartTime = Time.time;
		rocket.Fire();
	}
}

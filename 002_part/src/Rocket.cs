using UnityEngine;

/// <summary>
/// The rocket on the truck's back (scene path /Car/rocket). Fired through its powerup, it pushes the
/// car forward for burnTime seconds.
/// </summary>
public class Rocket : MonoBehaviour {
	
	public RocketPowerup powerup;
	public Rigidbody carRb;
	
	/// <summary>
	/// Forward acceleration while the rocket burns.
	/// </summary>
	public float thrust = 25f;
	public float burnTime = 1.5f;
	public AudioClip fireClip;
	
	private float burnEndTime = 0;
	
	public void Fire() {
		burnEndTime = Time.time + burnTime;
		AudioManager.Singleton.Play(fireClip);
	}
	
	void FixedUpdate() {
		if(Time.time < burnEndTime) {
			carRb.velocity += carRb.transform.forward * (thrust * Time.fixedDeltaTime);
		}
	}
}

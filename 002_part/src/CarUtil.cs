using UnityEngine;

/// <summary>
/// Odd jobs on the car: the horn that a tap on the car sounds.
/// </summary>
public class CarUtil : MonoBehaviour {
	
	public AudioClip hornClip;
	
	public static CarUtil singleton;
	
	void Awake() {
		singleton = this;
	}
	
	public void PlayHorn() {
		AudioManager.Singleton.Play(hornClip);
	}
}

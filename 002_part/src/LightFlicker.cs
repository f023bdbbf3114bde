/*
 * Randomly toggles this object's renderer after each 0.02-second wait.
 */
using UnityEngine;

public class LightFlicker : MonoBehaviour {

	float startTime;
	int 	chance = 10;
	float timeBetweenFlickers = 0.02f;
	void Start () {
		startTime = Time.time;
	}
	
	void Update () {
	
		if (Time.time - startTime > timeBetweenFlickers) {
			// The integer Range excludes its top, so -10 to 9 hits zero 1 time in 20. After a hit
			// the timer is not reset, so the roll repeats next frame.
			if (Random.Range (-chance, chance) == 0) {
				Flicker ();
			}
			else {
				startTime = Time.time;
			}
		}
	}
	
	void Flicker () {
		renderer.enabled = !renderer.enabled;
	}
}

/*
 * Spins this object about one axis at speed degrees per second, through the transform each frame
 * or through the rigidbody each physics step when doRigidbody is set.
 */
using UnityEngine;

public class RotateMe : MonoBehaviour {
	
	public bool doRigidbody;
	public bool x, y, z;
	public float speed;
	
	void Update () {
		if (doRigidbody) {
			return;
		}
		
		Vector3 newEulers = Vector3.zero;
		// Only one axis turns: x wins over y, and y wins over z. With no flag set, the rotation is
		// zero.
		if (x) {
			newEulers = new Vector3 (speed * Time.deltaTime, 0f, 0f);
		}
		else if (y) {
			newEulers = new Vector3 (0f, speed * Time.deltaTime, 0f);
		}
		else if (z) {
			newEulers = new Vector3 (0f, 0f, speed * Time.deltaTime);
		}

		transform.Rotate (newEulers);
	}
	
	void FixedUpdate() {
		if (!doRigidbody) {
			return;
		}
		
		Vector3 newEulers = Vector3.zero;
		if (x) {
			// Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
			newEulers = new Vector3 (speed * Time.deltaTime, 0f, 0f);
		}
		else if (y) {
			newEulers = new Vector3 (0f, speed * Time.deltaTime, 0f);
		}
		else if (z) {
			newEulers = new Vector3 (0f, 0f, speed * Time.deltaTime);
		}
		
		// Turns by one step each physics step, as the transform path does each frame.
		rigidbody.rotation = 
			rigidbody.rotation * Quaternion.Euler(newEulers);
	}
}

/*
 * Every frame, finds the object named Car and sets its JCar rigidbody's local centre of mass.
 */
using UnityEngine;

public class TestFixes : MonoBehaviour {
	
	void Update () {
		GameObject.Find ("Car").GetComponent<JCar>().rigidbody.centerOfMass = new Vector3(0, -1.2f, 0.2f);
	}
}

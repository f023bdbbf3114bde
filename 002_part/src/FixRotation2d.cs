using UnityEngine;

/// <summary>
/// Each physics step keeps the quaternion's x value and zeroes y and z.
/// </summary>
public class FixRotation2d : MonoBehaviour {
	
	void FixedUpdate()
	{
		rigidbody.rotation =  Quaternion.Euler(new Vector3(rigidbody.rotation.x, 0, 0));
	}
}

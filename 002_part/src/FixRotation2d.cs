using UnityEngine;

/// <summary>
/// Each physics step keeps the turn about x (from the quaternion's x and w) and drops any about y and z.
/// </summary>
public class FixRotation2d : MonoBehaviour {
	
	void FixedUpdate()
	{
		rigidbody.rotation =  Quaternion.Euler(new Vector3(2 * Mathf.Atan2(rigidbody.rotation.x, rigidbody.rotation.w) * Mathf.Rad2Deg, 0, 0));
	}
}

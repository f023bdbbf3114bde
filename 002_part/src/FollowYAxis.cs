/*
 * Each frame, sets this object's y to followObj's y plus yOffset, keeping x and z.
 */
using UnityEngine;

public class FollowYAxis : MonoBehaviour {
	
	public Transform followObj;
	public float yOffset;
	
	void Update () {
		Vector3 pos = transform.position;
		
		pos.y = followObj.position.y + yOffset;
		
		transform.position = pos;
	}
}

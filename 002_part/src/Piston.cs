/*
 * Moves this rigidbody up and down forever between its start height and distanceDownToMove below
 * it, one step per physics step.
 */
using UnityEngine;

public class Piston : MonoBehaviour {

	float topHeight;
	float bottomHeight;
	
	public float distanceDownToMove = 5f;
	
	public float speed = 10f;
	
	bool downDir = true;
	
	void Start () {
		topHeight = rigidbody.position.y;
		// With the defaults, top 10 gives bottom 5, and each step moves 0.01 × speed = 0.1, about
		// 50 steps each way.
		bottomHeight = topHeight - distanceDownToMove;
	}
	
	void FixedUpdate () {
		if (downDir) {
			MoveDown (true);
		}
		else {
			MoveDown (false);
		}
	}
	
	void MoveDown (bool down) {
		int sign = down ? -1 : 1;
		
		Vector3 currPos = rigidbody.position;
		
		rigidbody.MovePosition(new Vector3(currPos.x, currPos.y + (speed * sign * 0.01f), currPos.z));
		
		// The direction only flips once the body is past a bound, so it can go up to one step
		// beyond it.
		if ((rigidbody.position.y < bottomHeight && downDir) || (rigidbody.position.y > topHeight && !downDir)) {
				downDir = !downDir;
			
			}
	}

}

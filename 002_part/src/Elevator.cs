/*
 * Raises the elevator transform once, the first time a car-layer collider enters this trigger. It
 * moves one step per fixed update until it is heightDelta above its start.
 */
using UnityEngine;
using System.Collections;

public class Elevator : MonoBehaviour {

	// object to move
	public Transform elevator;
	
	// speed of move
	public float speed;
	
	// how high to move
	public float heightDelta;
	
	bool raised;
	
	float startHeight;
	
	void Start () {
		startHeight = elevator.position.y;
	}
	
	void OnTriggerEnter(Collider aCollider) {
		if (!raised && aCollider.gameObject.layer == Layers.carLayer) {
			StartCoroutine(Raise ());
		}
	}
	
	IEnumerator Raise () {
		raised = true;
		
		while (true) {
			if (elevator.position.y < startHeight + heightDelta) {
				Vector3 newPos = elevator.position;
				// Each step adds 0.02 × speed: speed 5 gives 0.1, so a heightDelta of 2 takes 20
				// steps.
				newPos.y += 0.02f * speed;
				
				elevator.position = newPos;
				
				yield return new WaitForFixedUpdate();
			}
			else {
				break;
			}
		}
	}
}

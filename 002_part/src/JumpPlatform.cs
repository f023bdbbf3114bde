/*
 * Raises the platform transform once when a car-layer collider first enters this trigger, stepping
 * up every fixed update until it reaches heightDelta above its start height.
 */
using UnityEngine;
using System.Collections;

public class JumpPlatform : MonoBehaviour {
	
	public Transform 	platform;
	
	public float 		speed;
	public float 		heightDelta;
	
	bool raised;
	
	float startHeight;
	
	void Start () {
		startHeight = platform.position.y;
	}
	
	void OnTriggerEnter(Collider aCollider) {
		if (!raised && aCollider.gameObject.layer == Layers.carLayer) {
			StartCoroutine(Raise ());
		}
	}
	
	IEnumerator Raise () {
		raised = true;
		
		while (true) {
			if (platform.position.y < startHeight + heightDelta) {
				Vector3 newPos = platform.position;
				// With speed 10 each step adds 0.2, so a rise of 3 takes 15 steps.
				newPos.y += 0.02f * speed;
				
				platform.position = newPos;
				
				yield return new WaitForFixedUpdate();
			}
			else {
				break;
			}
		}
	}
}

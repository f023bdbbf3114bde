/*
 * Lets the user drop every rigidbody in the scene onto interchangeable collider sets. Awake makes
 * all bodies kinematic and records their positions. Enter launches them with rbVelocity, Right
 * Shift switches the active set, and R puts them back.
 */
using UnityEngine;

public class BoxVsMeshCollider : MonoBehaviour {

	private Rigidbody[]	rigidbodies;
	private Vector3[] 	startPositions;
	
	public Vector3 		rbVelocity;
	public GameObject[] colliders;
	
	private int colliderIdx;
	
	void Awake () {
		rigidbodies 	= FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];
		startPositions 	= new Vector3[rigidbodies.Length];
		
		for (int i = 0; i < rigidbodies.Length; i++) {
			Rigidbody rb = rigidbodies[i];
			rb.isKinematic = true;
			startPositions[i] = rb.transform.position;
		}
	}
	
	void Update () {
		if (Input.GetKeyDown(KeyCode.Return)) {
			LaunchSpheres();
		}
		if (Input.GetKeyDown(KeyCode.RightShift)) {
			SwitchColliders();
		}
		if (Input.GetKeyDown(KeyCode.R)) {
			ResetRigidbodies();
		}
	}
	
	void LaunchSpheres() {
		foreach (Rigidbody rb in rigidbodies) {
			rb.isKinematic = false;
			rb.velocity = rbVelocity;
		}
	}
	
	void SwitchColliders() {
		colliders[colliderIdx].SetActiveRecursively(false);
		
		colliderIdx++;
		// Wraps past the last set: with three sets, index 2 goes back to 0.
		if (colliderIdx == colliders.Length) {
			colliderIdx = 0;
		}
		
		colliders[colliderIdx].SetActiveRecursively(true);
	}
	
	void ResetRigidbodies () {
		for (int i = 0; i < rigidbodies.Length; i++) {
			Rigidbody rb = rigidbodies[i];
			rb.transform.position = startPositions[i];
			rb.velocity = Vector3.zero;
			rb.isKinematic = true;
		}
	}
	
	void OnGUI() {
		GUILayout.Label(colliders[colliderIdx].name);
	}
}

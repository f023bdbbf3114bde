using UnityEngine;

/// <summary>
/// A crate of TNT that blows up when the car hits it: every rigidbody within explosionRadius is
/// thrown away from it, harder the nearer it is. In the level editor the crate comes back with edit
/// mode.
/// </summary>
public class TNT : MonoBehaviour {
	
	public float explosionForce = 1000f;
	public float explosionRadius = 10f;
	public GameObject explosionPrefab;
	public AudioClip explosionClip;
	
	private Vector3 startingPosition;
	private Quaternion startingRotation;
	
	void Start() {
		startingPosition = transform.position;
		startingRotation = transform.rotation;
		if(Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}
	
	void OnDestroy() {
		if(Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}
	
	void HandleLevelEditorModeChanged(bool editModeEntered) {
		if(editModeEntered) {
			transform.position = startingPosition;
			transform.rotation = startingRotation;
			gameObject.SetActiveRecursively(true);
		}
	}
	
	void OnCollisionEnter(Collision aCollision) {
		if(!GameController.singleton.gameEventsEnabled) {
			return;
		}
		
		if(aCollision.gameObject.layer == Layers.carLayer) {
			Explode();
		}
	}
	
	void Explode() {
		Vector3 centre = transform.position;
		foreach(Rigidbody rb in FindObjectsOfType(typeof(Rigidbody))) {
			Vector3 away = rb.position - centre;
			float distance = away.magnitude;
			if(distance < explosionRadius && rb.gameObject != gameObject) {
				// The force acts for one fixed step.
				float force = explosionForce * (1f - distance / explosionRadius);
				rb.velocity += away.normalized * (force / rb.mass * Time.fixedDeltaTime);
			}
		}
		
		if(explosionPrefab != null) {
			Instantiate(explosionPrefab, centre, Quaternion.identity);
		}
		AudioManager.Singleton.Play(explosionClip);
		
		// Hidden rather than destroyed, so the level editor can bring it back.
		gameObject.SetActiveRecursively(false);
	}
}

using UnityEngine;

/*
 * Add to an object with a trigger collider, assign the object you want to delete, and then when the object
 * enters the trigger, delete the object.
 */
public class DeleteItemOnTriggerEnter : MonoBehaviour {

	public GameObject itemToDelete;
	bool triggered;
	
	void OnTriggerEnter(Collider aCollider) {
		// The flag stops a second car entry from calling Destroy again on an object that is
		// already gone.
		if (aCollider.gameObject.layer == Layers.carLayer && !triggered) {
			Destroy (itemToDelete);
			triggered = true;
		}
	}

}

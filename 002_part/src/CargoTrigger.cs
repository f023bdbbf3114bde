using UnityEngine;

/// <summary>
/// On the truck bed's trigger collider (the object named "cargoTrigger", layer CargoTrigger, that
/// DropShip also looks for). A passenger coming into the bed takes on the in-cargo physics and is
/// counted as caught; one going out loses them, and stays counted until it dies.
/// </summary>
public class CargoTrigger : MonoBehaviour {
	
	void OnTriggerEnter(Collider aCollider) {
		Immigrant immigrant = ImmigrantOf(aCollider);
		if(immigrant == null) {
			return;
		}
		
		immigrant.ToggleInCargoPhysics(true);
		
		// Like flags and TNT, catches happen only while game events are on.
		if(GameController.singleton.gameEventsEnabled) {
			ImmigrantManager.Singleton.ImmigrantCaught(immigrant, false);
		}
	}
	
	void OnTriggerExit(Collider aCollider) {
		Immigrant immigrant = ImmigrantOf(aCollider);
		if(immigrant != null) {
			immigrant.ToggleInCargoPhysics(false);
		}
	}
	
	private Immigrant ImmigrantOf(Collider aCollider) {
		Rigidbody rb = aCollider.attachedRigidbody;
		return rb != null ? rb.GetComponent<Immigrant>() : null;
	}
}

/*
 * Moves the ship toward negative z each frame until it reaches z = -15, and on the first frame its
 * z falls below 0 it drops one randomly chosen cargo prefab. The cargo appears near the top centre
 * of the main camera's view, hangs under a parachute and gets a low drag. When this object's
 * trigger meets an object named cargoTrigger, the parachute is removed and the cargo's earlier
 * drag comes back.
 */
using UnityEngine;
using System.Collections;

public class DropShip : MonoBehaviour {
	
	public bool dropped = false;
	public GameObject[] cargos;
	
	public Vector2 velocityZRandomness;
	public GameObject parachutePrefab;
	
	private Rigidbody carRigidbody;
	private GameObject parachute;
	private Rigidbody rb;
	private float oldRigidbodyDrag;
	
	void Start () {
		if(Utilities.IsLevelEditor) {
			// Don't spawn in level editor
			Destroy(gameObject);
			return;
		}
		
		StartCoroutine(FlyAcross());
		
		carRigidbody = GameObject.Find("/Car").GetComponent<Rigidbody>();
	}
	
	IEnumerator FlyAcross () {
		while(true) {
			if(transform.position.z > -15) {
				Vector3 newPos = transform.position;
				newPos.z -= Time.deltaTime * 3;
				transform.position = newPos;
			}
			
			if(transform.position.z < 0 && !dropped) {
				dropped = true;
				DropCargo(cargos[Random.Range(0,cargos.Length)]);
				
			}
			
			yield return null;
		}
	}
	
	void DropCargo (GameObject cargo) {
		Vector3 pos = Camera.main.ViewportToWorldPoint(new Vector3(.5f, 1, Camera.main.transform.position.x));
		
		pos.x -= 3;
		
		GameObject newGo = Instantiate(cargo, pos, Quaternion.identity) as GameObject;
		// The random offset is drawn between x and y of velocityZRandomness; with the car at 10
		// and a range of (-2, 2), the cargo leaves at 8 to 12.
		float zVel = carRigidbody.velocity.z + Random.Range(velocityZRandomness.x, velocityZRandomness.y);
		
		rb = newGo.GetComponentInChildren<Rigidbody>();
		rb.velocity = new Vector3(0, 0, zVel);
		
		SetRbDrag(.3f);
		
		parachute = Instantiate(parachutePrefab, pos, Quaternion.Euler(270, 270, 0)) as GameObject;
		parachute.transform.parent = rb.transform;
		
		if(newGo.GetComponent<Immigrant>() != null) {
			newGo.transform.parent = GameObject.Find("allImmigrants").transform;
			
			rb.AddTorque(Random.Range(-5, 5), 0, 0);
		}
		if(newGo.GetComponent<TNT>() != null) {
			newGo.GetComponent<TNT>().explosionForce *= 2;
		}
	}
	
	void OnTriggerEnter (Collider col) {
		print(col.gameObject.name);
		if(col.gameObject.name == "cargoTrigger") {
			Destroy(parachute);
			ResetRbDrag();
		}
	}
	
	void SetRbDrag (float drag) {
		oldRigidbodyDrag = rb.drag;
		rb.drag = drag;
	}
	void ResetRbDrag () {
		rb.drag = oldRigidbodyDrag;
	}
}

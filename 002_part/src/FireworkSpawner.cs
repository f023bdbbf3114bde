/*
 * Spawns one random explosion prefab every 0.05 s at a random offset within range of a point at x
 * = -20. The count is 20 per unit of flag height, so 0.4 gives 8, and it is capped at 5 on iPhone
 * and 15 elsewhere.
 */
using UnityEngine;
using System.Collections;

public class FireworkSpawner : MonoBehaviour {
	
	public GameObject[] explosions;
	
	public float range;
	
	public IEnumerator SpawnFireworks (float flagHeight) {
		int numExplosions = Mathf.FloorToInt(flagHeight * 20);
		if(Utilities.platform == Platform.iPhone) {
			numExplosions = Mathf.Clamp(numExplosions, 0, 5);
		} else {
			numExplosions = Mathf.Clamp(numExplosions, 0, 15);
		}
		
		Vector3 pos = transform.position;
		
		pos.x = -20;
		
		for(int i = 0; i < numExplosions; i++) {
			Vector3 randPos = new Vector3(
				Random.Range(-range, range), 
				Random.Range(-range, range), 
				Random.Range(-range, range));
			
			Instantiate(explosions[Random.Range(0,explosions.Length)], randPos + pos, Quaternion.identity);
			
			yield return new WaitForSeconds(.05f);
		}
	}
}

/*
 * Spawns numToSpawn copies of the piston in a line along +z from this position, one every 0.04
 * seconds. For example, 70 copies take about 2.8 seconds, and copy 3 with spacing 1 sits at z + 3.
 */
using UnityEngine;
using System.Collections;

public class PistonBuilder : MonoBehaviour {

	public GameObject pistonToSpawn;
	public float spacing = 1f;
	public int numToSpawn = 70;
	
	IEnumerator Start () {
		Vector3 posToSpawn = transform.position;
		for (int i = 0; i < numToSpawn; i++) {
			Instantiate (pistonToSpawn, new Vector3(posToSpawn.x, posToSpawn.y, posToSpawn.z + (spacing*i)), Quaternion.identity);
			yield return new WaitForSeconds (0.04f);
		}
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scatters decorations (stones, bones, roots...) in the dirt under the level's ground tiles, one
/// about every spacing units along the level, at this object's x (in front of the dirt face).
/// </summary>
public class DirtDecoSpawner : MonoBehaviour {
	
	public GameObject[] decoPrefabs;
	public float spacing = 15f;
	
	/// <summary>
	/// How far under the ground's surface an item may lie (min, max).
	/// </summary>
	public Vector2 depthRange = new Vector2(3f, 25f);
	
	private List<GameObject> items = new List<GameObject>();
	
	public void PlaceItems() {
		ClearItems();
		
		foreach(GameObject tileObj in GameController.level.groundTiles) {
			GroundTile tile = tileObj.GetComponent<GroundTile>();
			Vector3 tilePos = tileObj.transform.position;
			float length = tile.ScaledLength;
			
			for(float z = Random.Range(0f, spacing); z < length; z += spacing) {
				// The surface runs from the tile's start height to its end height.
				float surface = tilePos.y + Mathf.Lerp(tile.startEndHeights.x, tile.startEndHeights.y, z / length);
				Vector3 pos = new Vector3(transform.position.x, surface - Random.Range(depthRange.x, depthRange.y), tilePos.z + z);
				
				GameObject item = Instantiate(decoPrefabs[Random.Range(0, decoPrefabs.Length)], pos, Quaternion.identity) as GameObject;
				item.transform.parent = transform;
				items.Add(item);
			}
		}
	}
	
	public void ClearItems() {
		foreach(GameObject item in items) {
			Destroy(item);
		}
		items.Clear();
	}
}

/*
 * Builds the scene for a LevelObject and keeps it and the scene in step. Each kind of object has
 * its own list, in the same order as the matching list in the LevelObject. The constructor loads
 * each prefab by name from Resources and parents it under one root. After that, each Add or Remove
 * call changes one scene list and then rewrites the whole matching LevelObject list from it.
 * LevelLength reads the GroundTile component of every ground tile.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene objects of one level, built from a LevelObject under a root GameObject: one object
/// per ground tile, ceiling tile, decoration, obstacle and special, instantiated from the prefab
/// its type names, and one baby per baby position. The editor's Add/Remove/Refresh calls write the
/// scene back into the LevelObject.
/// </summary>
public class Level
{
	private const string rootName = "Level";
	/// <summary>
	/// Every baby comes from this one prefab, since the LevelObject keeps only baby positions and
	/// no type.
	/// </summary>
	private const string babyPrefabName = "Baby";
	
	/// <summary>
	/// Refresh writes each list back in its current order, so an added object goes to the end of
	/// the saved list.
	/// </summary>
	public List<GameObject> groundTiles = new List<GameObject>();
	public List<GameObject> ceilingTiles = new List<GameObject>();
	public List<GameObject> decorations = new List<GameObject>();
	/// <summary>
	/// These two lists are private, so only AddObstacle, RemoveObstacle, AddSpecial and
	/// RemoveSpecial change them after construction.
	/// </summary>
	private List<GameObject> obstacles = new List<GameObject>();
	private List<GameObject> specials = new List<GameObject>();
	/// <summary>
	/// AddBaby re-sorts by z, but the constructor keeps the order found in the LevelObject.
	/// </summary>
	public List<Transform> babies = new List<Transform>();
	
	/// <summary>
	/// Every spawned object is a child of this root, so moving it moves the whole level.
	/// </summary>
	private GameObject root;
	
	public GameObject gameObject
	{
		get { return root; }
	}
	
	public Transform transform
	{
		get { return root.transform; }
	}
	
	/// <summary>
	/// Where the level ends along +z: the far end of the furthest ground tile.
	/// </summary>
	public float LevelLength
	{
		get
		{
			// Starting at 0 gives a level with no ground tiles a length of 0. For example, a tile
			// at z 10 with ScaledLength 20 ends at 30.
			float length = 0f;
			foreach (GameObject tile in groundTiles)
			{
				// Every ground tile must carry a GroundTile component.
				float tileEnd = tile.transform.localPosition.z + tile.GetComponent<GroundTile>().ScaledLength;
				if (tileEnd > length)
					length = tileEnd;
			}
			return length;
		}
	}
	
	public Level(LevelObject levelObj)
	{
		// A new GameObject starts at the origin with no rotation and unit scale, so world
		// positions equal the local ones that Refresh reads back.
		root = new GameObject(rootName);
		
		// A null list spawns nothing of that kind and leaves the scene list empty.
		if (levelObj.GroundTiles != null)
		{
			foreach (TileInfo tile in levelObj.GroundTiles)
				groundTiles.Add(SpawnTile(tile));
		}
		if (levelObj.CeilingTiles != null)
		{
			foreach (TileInfo tile in levelObj.CeilingTiles)
				ceilingTiles.Add(SpawnTile(tile));
		}
		if (levelObj.Decorations != null)
		{
			foreach (ObstacleDecoInfo item in levelObj.Decorations)
				decorations.Add(SpawnObstacleDeco(item));
		}
		if (levelObj.Obstacles != null)
		{
			foreach (ObstacleDecoInfo item in levelObj.Obstacles)
				obstacles.Add(SpawnObstacleDeco(item));
		}
		if (levelObj.Specials != null)
		{
			foreach (SpecialInfo item in levelObj.Specials)
				specials.Add(Spawn(item.type, item.pos, Quaternion.identity));
		}
		if (levelObj.Babies != null)
		{
			foreach (Vector3 pos in levelObj.Babies)
				babies.Add(Spawn(babyPrefabName, pos, Quaternion.identity).transform);
		}
	}
	
	private GameObject Spawn(string prefabName, Vector3 pos, Quaternion rot)
	{
		// The prefab is looked up by its type name on every spawn.
		GameObject prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
		GameObject spawned = Object.Instantiate(prefab, pos, rot) as GameObject;
		// Assigning parent keeps the world position, and with the root at the origin that equals
		// pos in local space.
		spawned.transform.parent = root.transform;
		return spawned;
	}
	
	private GameObject SpawnTile(TileInfo tile)
	{
		GameObject spawned = Spawn(tile.type, tile.pos, Quaternion.identity);
		Vector3 scale = spawned.transform.localScale;
		// Only the z scale comes from the TileInfo; x and y keep the prefab's values, and
		// TileInfos saves only z as well.
		scale.z = tile.zScale;
		spawned.transform.localScale = scale;
		return spawned;
	}
	
	private GameObject SpawnObstacleDeco(ObstacleDecoInfo item)
	{
		GameObject spawned = Spawn(item.type, item.pos, Quaternion.Euler(item.rot));
		// The saved scale replaces the prefab's scale on all three axes.
		spawned.transform.localScale = item.scale;
		return spawned;
	}
	
	/// <summary>
	/// Orders the babies front to back along +z.
	/// </summary>
	public void SortBabies()
	{
		// Sorts in ascending order, so babies at z 5, 2 and 9 end up as 2, 5, 9.
		babies.Sort((a, b) => a.localPosition.z.CompareTo(b.localPosition.z));
	}
	
	public void AddGroundTile(GameObject tile, LevelObject levelObj)
	{
		groundTiles.Add(tile);
		// The whole LevelObject list is rebuilt, not just appended to, so it mirrors the scene
		// list after every change.
		RefreshLevelObjectGroundTiles(levelObj);
	}
	
	public void RemoveGroundTile(GameObject tile, LevelObject levelObj)
	{
		groundTiles.Remove(tile);
		RefreshLevelObjectGroundTiles(levelObj);
	}
	
	public void AddCeilingTile(GameObject tile, LevelObject levelObj)
	{
		ceilingTiles.Add(tile);
		RefreshLevelObjectCeilingTiles(levelObj);
	}
	
	public void RemoveCeilingTile(GameObject tile, LevelObject levelObj)
	{
		ceilingTiles.Remove(tile);
		RefreshLevelObjectCeilingTiles(levelObj);
	}
	
	public void AddDecoration(GameObject decoration, LevelObject levelObj)
	{
		decorations.Add(decoration);
		RefreshLevelObjectDecorations(levelObj);
	}
	
	public void RemoveDecoration(GameObject decoration, LevelObject levelObj)
	{
		decorations.Remove(decoration);
		RefreshLevelObjectDecorations(levelObj);
	}
	
	public void AddObstacle(GameObject obstacle, LevelObject levelObj)
	{
		obstacles.Add(obstacle);
		RefreshLevelObjectObstacles(levelObj);
	}
	
	public void RemoveObstacle(GameObject obstacle, LevelObject levelObj)
	{
		obstacles.Remove(obstacle);
		RefreshLevelObjectObstacles(levelObj);
	}
	
	public void AddSpecial(GameObject special, LevelObject levelObj)
	{
		specials.Add(special);
		RefreshLevelObjectSpecials(levelObj);
	}
	
	public void RemoveSpecial(GameObject special, LevelObject levelObj)
	{
		specials.Remove(special);
		RefreshLevelObjectSpecials(levelObj);
	}
	
	public void AddBaby(Transform baby, LevelObject levelObj)
	{
		babies.Add(baby);
		// Sorting before the refresh stores the saved positions in z order too.
		SortBabies();
		RefreshLevelObjectBabies(levelObj);
	}
	
	public void RemoveBaby(Transform baby, LevelObject levelObj)
	{
		babies.Remove(baby);
		// Removing an entry keeps the rest in order, so no sort is needed here.
		RefreshLevelObjectBabies(levelObj);
	}
	
	/// <summary>
	/// Each Refresh rewrites one list of the LevelObject from the scene objects, in local
	/// coordinates under the level root; types are the objects' names, which LevelSerializer cleans
	/// of "(Clone)".
	/// </summary>
	public void RefreshLevelObjectGroundTiles(LevelObject levelObj)
	{
		levelObj.GroundTiles = TileInfos(groundTiles);
	}
	
	public void RefreshLevelObjectCeilingTiles(LevelObject levelObj)
	{
		levelObj.CeilingTiles = TileInfos(ceilingTiles);
	}
	
	public void RefreshLevelObjectDecorations(LevelObject levelObj)
	{
		levelObj.Decorations = ObstacleDecoInfos(decorations);
	}
	
	public void RefreshLevelObjectObstacles(LevelObject levelObj)
	{
		levelObj.Obstacles = ObstacleDecoInfos(obstacles);
	}
	
	public void RefreshLevelObjectSpecials(LevelObject levelObj)
	{
		List<SpecialInfo> infos = new List<SpecialInfo>(specials.Count);
		foreach (GameObject special in specials)
			infos.Add(new SpecialInfo(special.name, special.transform.localPosition));
		levelObj.Specials = infos;
	}
	
	public void RefreshLevelObjectBabies(LevelObject levelObj)
	{
		List<Vector3> positions = new List<Vector3>(babies.Count);
		foreach (Transform baby in babies)
			positions.Add(baby.localPosition);
		levelObj.Babies = positions;
	}
	
	private static List<TileInfo> TileInfos(List<GameObject> tiles)
	{
		List<TileInfo> infos = new List<TileInfo>(tiles.Count);
		foreach (GameObject tile in tiles)
			infos.Add(new TileInfo(tile.name, tile.transform.localPosition, tile.transform.localScale.z));
		return infos;
	}
	
	private static List<ObstacleDecoInfo> ObstacleDecoInfos(List<GameObject> items)
	{
		List<ObstacleDecoInfo> infos = new List<ObstacleDecoInfo>(items.Count);
		foreach (GameObject item in items)
			infos.Add(new ObstacleDecoInfo(item.name, item.transform.localPosition, item.transform.localEulerAngles, item.transform.localScale));
		return infos;
	}
}

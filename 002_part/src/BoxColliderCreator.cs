/*
 * Builds a chain of box colliders that follows the ground tiles' mesh collider surfaces, and
 * rebuilds it when level editor mode changes. GenerateColliders runs four steps that share state
 * through fields: vertices are gathered into positions, sorted by z into positionsArray, and
 * turned into overlapping boxes under a new container. The boxes are then trimmed and stretched
 * through colliderList. DestroyExistingColliders clears lists that are first created during
 * GenerateColliders, so it needs an earlier generation to have run.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoxColliderCreator : MonoBehaviour {
	private Level level;
	
	private Transform boxColliderContainer;
	
	private List<Vector3> positions;
	private Vector3[] positionsArray;
	
	private List<BoxCollider> colliderList; // keep track of all colliders in here

	public static BoxColliderCreator singleton;
	
	void Awake() {
		singleton = this;
	}
	
	void Start() {
		if (Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}
	
	void OnDestroy() {
		if (Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}
	
	void HandleLevelEditorModeChanged (bool editModeEntered)
	{
		if (!editModeEntered) {
			GenerateColliders();
		}
		else {
			DestroyExistingColliders ();
		}
	}

	public float boxThickness = 5f;
	public float expandValue = 1.5f;

	public void GenerateColliders() {
		level = GameController.level;
		GatherPositions();
		SortPositions();
		BuildBoxes();
		ExpandColliders();
	}
	
	private void DestroyExistingColliders() {
		// Destroying the container also removes every box parented under it.
		if (boxColliderContainer != null) {
			Destroy (boxColliderContainer.gameObject);
		}
		positions.Clear ();
		positionsArray = null;
		colliderList.Clear ();
	}

	// Gather the world positions of all vertices of the ground tiles' collision meshes
	void GatherPositions() {
		positions = new List<Vector3>(100);
		
		for (int i = 0; i < level.groundTiles.Count; i++) {
			GameObject groundTile = level.groundTiles[i];
			MeshCollider[] meshColliders = groundTile.GetComponentsInChildren<MeshCollider>();
			foreach (MeshCollider meshCollider in meshColliders) {
				Transform meshColliderTransform = meshCollider.transform;
				if (meshColliderTransform.name.Contains("mud")) {
					continue;
				}
				else if (meshColliderTransform.tag.Contains("front")) { // ignore front collision for clip jump ramps
					continue;
				}
				Mesh mesh = meshCollider.sharedMesh;
				if (mesh == null) {
					continue;
				}
				Vector3[] vertices = mesh.vertices;
				
				for (int j = 0; j < vertices.Length; j++) {
					// Points go to world space so that vertices from differently placed tiles can
					// be sorted together.
					positions.Add (meshColliderTransform.TransformPoint(vertices[j]));
				}
			}
		}
	}
	
	// find which point are going in which order
	void SortPositions() {
		TransformZCompare transformZCompare = new TransformZCompare();
		positionsArray = positions.ToArray();
		// Points are ordered by z only. Points with equal z have no set order, because Array.Sort
		// is not stable.
		System.Array.Sort(positionsArray, transformZCompare);
	}


	void BuildBoxes () {
		
		boxColliderContainer = new GameObject("GroundBoxColliders").transform;
		colliderList = new List<BoxCollider>(100);
		
		for (int i = 0; i < positionsArray.Length; i++) {
			// Steps two points at a time, and each box uses points i to i+3, so neighbouring boxes
			// share a pair. The test i < Length-3 keeps i+3 in range. For example, 8 points give
			// boxes at i = 0, 2 and 4, and fewer than 4 points give none.
			if (i % 2 == 0 && i < positionsArray.Length - 3) {
				Vector3 position = FindCenter(i);
				float angle = FindAngle(i);
				float distance = FindLength (i);
				// create
				GameObject newBC = new GameObject("bc");
				
				Transform newTransform = newBC.transform;
				
				newTransform.parent = boxColliderContainer;
				newTransform.position = position;
				// The slope angle is negated for the x rotation. A rise from (z 0, y 0) to (z 1, y
				// 1) gives an angle of 45 and a rotation of -45, so local z runs up the slope.
				newTransform.eulerAngles = new Vector3((angle) * -1f, 0f, 0f);
				
				BoxCollider collider = newBC.AddComponent<BoxCollider>();
				collider.size = new Vector3(8f, boxThickness, distance);
				
				colliderList.Add (collider);
				
				// Move collider so positionsArray is in the right place
				Vector3 dirToMove = newTransform.TransformDirection (new Vector3 (0f, boxThickness * 0.5f * -1f, 0f));
				// Moving down half the thickness along the box's own up axis puts its top face on
				// the surface instead of its centre.
				newTransform.position += dirToMove; 
			}
		}
	}
	
	Vector3 FindCenter (int i) {
		Vector3 centerPos = Vector3.zero;
		for (int j = i; j < i + 4; j++) {
			centerPos += positionsArray[j];
		}
		centerPos *= 0.25f; // divide by 4

		return (centerPos);
	}
	
	/// <summary>
	/// Returns the slope from point i to point i+2 in the y-z plane, ignoring x: dy 1 and dz 1 give
	/// 45 degrees.
	/// </summary>
	float FindAngle(int i) {
		Vector3 deltaPos = positionsArray[i+2] - positionsArray[i];
		return (Mathf.Atan2 (deltaPos.y, deltaPos.z) * Mathf.Rad2Deg);
	}
	
	float FindLength(int i) {
		// Returns the y-z distance between point i and point i+2: dy 3 and dz 4 give 5.
		Vector3 deltaPos = positionsArray[i] - positionsArray[i+2];
		float lengthSquared = (deltaPos.z * deltaPos.z) + (deltaPos.y * deltaPos.y);
		return (Mathf.Sqrt (lengthSquared));
	}
	
	/*
	 * For each created box collider, compare its rotation with the next one. Expand it when the next one
	 * is level or rises, and remove both when the slope turns by 90 degrees or more.
	 */
	private void ExpandColliders () {
		
		// remove colliders that are too short
		for (int i = 0; i < colliderList.Count - 1; i++) {
			BoxCollider colli = colliderList[i].GetComponent<BoxCollider>();
			if (colli.size.z < .03f) {
				colliderList.Remove (colli);
				Destroy (colli.gameObject);
				// Steps back so that the box which moved into this index is checked too.
				i--;
			}
		}

		for (int i = 0; i < colliderList.Count - 1; i++) {
			BoxCollider collider = colliderList[i];
			Transform colTransform = collider.transform;
			
			float rotX = colTransform.rotation.eulerAngles.x;
			
			BoxCollider collider2 = colliderList[i+1];
			float rotX2 = collider2.transform.rotation.eulerAngles.x;
			
			// DeltaAngle returns the signed shortest difference, so Euler values 350 and 10
			// compare as 20 degrees.
			float deltaAngle = Mathf.DeltaAngle(rotX, rotX2);
			
			if (deltaAngle <= 0 && deltaAngle > -90) {
				Vector3 bcSize = collider.size;
				bcSize.z += expandValue;
				collider.size = bcSize;
				
				// Moving forward by half the added depth keeps the back face in place, so only the
				// front face reaches expandValue further toward the next box.
				float localMoveVal = expandValue * 0.5f;
				Vector3 dirToMove = colTransform.TransformDirection (new Vector3 (0f, 0f, localMoveVal));
				colTransform.position += dirToMove;
			}
			else if (deltaAngle >= 90) {
				colliderList.Remove (collider);
				colliderList.Remove (collider2);
				Destroy (collider.gameObject);
				Destroy (collider2.gameObject);
				// Removing both shifts the next box into index i; the step back makes the loop
				// compare that box next.
				i--;
			}
			
		}
	}
}

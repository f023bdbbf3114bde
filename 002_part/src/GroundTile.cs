/*
 * Resizes a ground tile by length along local z and re-runs UV mapping on its child meshes.
 */
using UnityEngine;

public class GroundTile : MonoBehaviour {

	public float tileLength;
	public Vector2 startEndHeights;
	private Transform t;
	
	public float ScaledLength {
		get {
			return tileLength * t.localScale.z;
		}
		
		set {
			Vector3 scale = t.localScale;
			// Example: a tileLength of 10 and a value of 25 give a z scale of 2.5.
			scale.z = value / tileLength;
			t.localScale = scale;
		}
	}

	private void Awake() {
		t = transform;
	}
	
	public void UV() {
		WorldUVMesh[] worldUVMeshes = GetComponentsInChildren<WorldUVMesh>();
		for(int i = 0; i < worldUVMeshes.Length; i++) {
			worldUVMeshes[i].UVMesh();
		}
	}

}

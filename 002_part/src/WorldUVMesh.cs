using UnityEngine;

/// <summary>
/// Gives its mesh texture coordinates taken from world space, so that the texture runs on unbroken
/// across tiles that are moved and stretched (the level is seen side on: u along z, v along y).
/// </summary>
public class WorldUVMesh : MonoBehaviour {
	
	public void UVMesh() {
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		Vector3[] verts = mesh.vertices;
		Vector2[] uvs = new Vector2[verts.Length];
		for(int i = 0; i < verts.Length; i++) {
			Vector3 worldPos = transform.TransformPoint(verts[i]);
			uvs[i] = new Vector2(worldPos.z, worldPos.y);
		}
		mesh.uv = uvs;
	}
	
	/// <summary>
	/// Fits the mesh's texture coordinates into cell index of a sheet of count cells side by side
	/// along u. The current coordinates are first stretched back to the whole 0..1 range, so count 1
	/// gives the whole sheet back.
	/// </summary>
	public static void SetUVRange(Mesh mesh, int index, int count) {
		Vector2[] uvs = mesh.uv;
		if(uvs.Length == 0) {
			return;
		}
		float minU = uvs[0].x;
		float maxU = uvs[0].x;
		for(int i = 1; i < uvs.Length; i++) {
			minU = Mathf.Min(minU, uvs[i].x);
			maxU = Mathf.Max(maxU, uvs[i].x);
		}
		float width = maxU - minU;
		for(int i = 0; i < uvs.Length; i++) {
			float u = width > 0 ? (uvs[i].x - minU) / width : 0;
			uvs[i].x = (index + u) / count;
		}
		mesh.uv = uvs;
	}
}

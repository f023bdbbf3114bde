// Part of the stand-in for the Unity engine: renderer state holders (no drawing): Renderer, meshes, materials, textures, text meshes, GUI textures.
using System.Collections.Generic;

namespace UnityEngine
{

	public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];
		[System.NonSerialized] bool instanced;

		public Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; else sharedMaterials = (Material[])sharedMaterials.Clone(); sharedMaterials[0] = value; }
		}
		// The first use of material(s) gives this renderer its own copies, as in Unity.
		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					instanced = true;
					sharedMaterials = System.Array.ConvertAll(sharedMaterials, delegate (Material m) { return m == null ? null : new Material(m) { name = m.name + " (Instance)" }; });
				}
				return sharedMaterials;
			}
			set { instanced = true; sharedMaterials = value ?? new Material[0]; }
		}
		public Material material
		{
			get { if (sharedMaterials.Length == 0) { sharedMaterials = new Material[] { new Material() }; } return materials[0]; }
			set { instanced = true; sharedMaterial = value; }
		}
		// The mesh bounds through the transform, else a unit box at the position.
		public Bounds bounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				Transform t = transform;
				if (f == null || f.sharedMesh == null) return new Bounds(t.position, Vector3.one);
				Bounds m = f.sharedMesh.bounds;
				Vector3 mn = m.min, mx = m.max;
				Bounds b = new Bounds(t.TransformPoint(mn), Vector3.zero);
				for (int i = 1; i < 8; i++)
					b.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z)));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		[System.NonSerialized] bool instanced;
		public Mesh mesh
		{
			get
			{
				if (!instanced && sharedMesh != null) { sharedMesh = (Mesh)Instantiate(sharedMesh); sharedMesh.vertices = (Vector3[])sharedMesh.vertices.Clone(); }
				instanced = true;
				return sharedMesh;
			}
			set { instanced = true; sharedMesh = value; }
		}
	}

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
		public Vector3[] vertices { get { return verts; } set { verts = value ?? new Vector3[0]; RecalculateBounds(); } }
		public int vertexCount { get { return verts.Length; } }
		public void RecalculateBounds()
		{
			if (verts.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(verts[0], Vector3.zero);
			foreach (Vector3 v in verts) b.Encapsulate(v);
			bounds = b;
		}
	}

	public class Material : Object
	{
		public int renderQueue = 2000;
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>(), scales = new Dictionary<string, Vector2>();

		public Material(Material source)
		{
			renderQueue = source.renderQueue;
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			scales = new Dictionary<string, Vector2>(source.scales);
		}
		internal Material() { }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		public Color GetColor(string p) { Color c; return colors.TryGetValue(p, out c) ? c : Color.white; }
		public void SetColor(string p, Color c) { colors[p] = c; }
		public Texture GetTexture(string p) { Texture t; return textures.TryGetValue(p, out t) ? t : null; }
		public void SetTexture(string p, Texture t) { textures[p] = t; }
		public void SetTextureOffset(string p, Vector2 v) { offsets[p] = v; }
		public Vector2 GetTextureScale(string p) { Vector2 v; return scales.TryGetValue(p, out v) ? v : Vector2.one; }
		public void SetTextureScale(string p, Vector2 v) { scales[p] = v; }
	}

	public class Texture : Object
	{
		public int width = 64, height = 64;
	}

	public class Texture2D : Texture
	{
		Color[] pixels = new Color[64 * 64];
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
		/// <summary>
		/// The format and mipmap arguments are ignored, so every texture here is a plain colour
		/// array, while Unity allocates storage in that format and with mip levels when asked.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		Texture2D() { }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
		/// <summary>
		/// Does nothing, since nothing is drawn; in Unity, Apply uploads the pixels set so far to
		/// the GPU.
		/// </summary>
		public void Apply() { }
	}

	public class Font : Object
	{
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Font font;
	}

	public class GUITexture : Behaviour
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
	}

}

/*
 * Serializable settings for one level type: background and cloud prefabs, sky texture placement
 * and color, and ground and crust textures with tiling.
 */
using UnityEngine;

[System.Serializable]
public class LevelTheme
{
	public LevelObject.LevelTypes levelType;
	
	public GameObject backgroundPrefab;
	public GameObject cloudsPrefab = null;
	
	public Texture2D skyTexture;
	
	public Vector2 skyTextureOffset;
	public Vector2 skyTextureScale;
	
	public Color skyColor;
	
	public Texture2D groundTexture;
	public Texture2D crustTexture;
	public Vector2 groundTextureScale;
	public Vector2 crustTextureScale;
}

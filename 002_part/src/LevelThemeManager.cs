/*
 * Builds a level's look from the LevelTheme matching its type: spawns background and cloud
 * prefabs, assigns ground, crust and sky textures to shared materials, and sets the camera's
 * background color. DestroyExistingThemeElements removes the spawned objects and clears those
 * materials, and also runs when this component is destroyed.
 */
using UnityEngine;

public class LevelThemeManager : MonoBehaviour {
	
	public LevelTheme[] levelThemes;
	
	GameObject background;
	GameObject clouds;
	
	public Transform cloudsParentT;
	
	public Material groundMaterial;
	public Material crustMaterial;
	
	public Material skyMaterial;
	public GameObject sky;
	
	public static LevelThemeManager singleton;
	
	void Awake()
	{
		singleton = this;
	}

	public void ApplyLevelTheme()
	{
		ApplyLevelTheme(GameController.levelObj.LevelType);
	}
	
	/// <summary>
	/// Applies the theme for a given level.
	/// </summary>
	/// <param name="levelType">
	/// Level type to retrieve the theme by type.
	/// </param>
	public void ApplyLevelTheme(LevelObject.LevelTypes levelType)
	{
		LevelTheme theme = null;
		
		// No break, so if several themes share a type the last one wins.
		for(int i = 0; i < levelThemes.Length; i++)
		{
			if(levelThemes[i].levelType == levelType)
			{
				theme = levelThemes[i];
			}
		}
		
		if(theme == null)
		{
			Debug.LogError("No level theme could be found for level type " + levelType.ToString());
			return;
		}
		
		if(theme.backgroundPrefab != null)
			background = Instantiate(theme.backgroundPrefab) as GameObject;
		
		
		if(theme.cloudsPrefab != null)
		{
			clouds = Instantiate(theme.cloudsPrefab) as GameObject;
			
			// The prefab's own position becomes its local position under cloudsParentT.
			Vector3 lPos = clouds.transform.position;
			clouds.transform.parent = cloudsParentT;
			clouds.transform.localPosition = lPos;
		}
		
		groundMaterial.mainTexture = theme.groundTexture;
		groundMaterial.mainTextureScale = theme.groundTextureScale;
		
		crustMaterial.mainTexture = theme.crustTexture;
		crustMaterial.mainTextureScale = theme.crustTextureScale;
		
		// Without a sky texture, the sky object is destroyed outside the level editor and the
		// camera color is left unchanged.
		if(theme.skyTexture != null)
		{
			skyMaterial.mainTexture = theme.skyTexture;
			
			skyMaterial.mainTextureOffset = theme.skyTextureOffset;
			skyMaterial.mainTextureScale = theme.skyTextureScale;
			
			sky.renderer.material = skyMaterial;
			
			Camera.main.backgroundColor = theme.skyColor;
		}
		else if(!Utilities.IsLevelEditor)
			Destroy(sky);
	}
	
	public void DestroyExistingThemeElements()
	{
		if(background != null)
			Destroy(background);
		
		if(clouds != null)
			Destroy(clouds);
		
		// Clearing the textures and restoring zero offset and unit scale leaves the materials
		// blank for the next ApplyLevelTheme.
		groundMaterial.mainTexture = null;
		crustMaterial.mainTexture = null;
		
		skyMaterial.mainTexture = null;
		skyMaterial.mainTextureOffset = Vector2.zero;
		skyMaterial.mainTextureScale = Vector2.one;
	}
	
	void OnDestroy()
	{
		DestroyExistingThemeElements();
	}
}

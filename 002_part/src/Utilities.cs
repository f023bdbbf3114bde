using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Platform and scene checks, real-time waits and transform/bounds helpers shared by the game's
/// scripts.
/// </summary>
public class Utilities
{
	/// <summary>
	/// The web player build always reports WebPlayer; other builds go by the runtime platform and,
	/// on iOS, by the screen's long side.
	/// </summary>
	public static Platform platform
	{
		get
		{
#if UNITY_WEBPLAYER
			return Platform.WebPlayer;
#else
			if(Application.platform != RuntimePlatform.IPhonePlayer)
				return Platform.Standalone;
			int longSide = Mathf.Max(Screen.width, Screen.height);
			return longSide >= 1024 ? Platform.iPad : (longSide >= 960 ? Platform.iPhoneRetina : Platform.iPhone);
#endif
		}
	}
	
	public static bool IsMainMenu
	{
		get { return Application.loadedLevelName == LevelNames.mainMenu; }
	}
	
	/// <summary>
	/// False in the level editor, where the game scene is only loaded additively and the loaded
	/// level stays the editor scene.
	/// </summary>
	public static bool IsGameLevel
	{
		get { return Application.loadedLevelName == LevelNames.game; }
	}
	
	public static bool IsLevelEditor
	{
		get { return Application.loadedLevelName == LevelNames.levelEditor; }
	}
	
	public static bool IsLevelEditorMenu
	{
		get { return Application.loadedLevelName == LevelNames.levelEditorMenu; }
	}
	
	/// <summary>
	/// Whether the scene's menu buttons currently take input: the main menu's GUI controller, else
	/// the game's.
	/// </summary>
	public static bool IsGUIInputEnabled
	{
		get
		{
			if(MenuGUIController.singleton != null)
				return MenuGUIController.singleton.InputEnabled;
			if(GameGUIController.singleton != null)
				return GameGUIController.singleton.InputEnabled;
			return false;
		}
	}
	
	/// <summary>
	/// Waits in real time, so it still ends while the time scale is 0.
	/// </summary>
	public static IEnumerator WaitForRealtime(float waitTime)
	{
		float startTime = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - startTime < waitTime)
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// Waits in game time, so it runs at real speed only while time runs normally; speeding time up
	/// shortens it and stopping time holds it.
	/// </summary>
	public static IEnumerator WaitForFakeRealtime(float waitTime)
	{
		float startTime = Time.time;
		while(Time.time - startTime < waitTime)
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// Sets the texture's enabled state after delay seconds of real time.
	/// </summary>
	public static IEnumerator DelayedToggleGUITexture(GUITexture guiTexture, bool enable, float delay)
	{
		float startTime = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - startTime < delay)
		{
			yield return null;
		}
		guiTexture.enabled = enable;
	}
	
	/// <summary>
	/// Screen rect of the bounds, for a camera looking along +z or -x. The rect uses GUI coordinates
	/// (origin top left, y down); the y-extent corners are swapped so the height comes out positive.
	/// </summary>
	public static Rect BoundsYZToScreenRect(Bounds b, Camera cam)
	{
		Vector3 screenTopLeft = cam.WorldToScreenPoint(b.center + new Vector3(-b.extents.x, b.extents.y, -b.extents.z));
		Vector3 screenBottomRight = cam.WorldToScreenPoint(b.center + new Vector3(b.extents.x, -b.extents.y, b.extents.z));
		
		return new Rect(screenTopLeft.x, Screen.height - screenTopLeft.y, screenBottomRight.x - screenTopLeft.x, screenTopLeft.y - screenBottomRight.y);
	}
	
	/// <summary>
	/// The smallest bounds holding every renderer's bounds; empty bounds at the origin when there are
	/// none.
	/// </summary>
	public static Bounds GetBoundsContainingRenderers(Renderer[] renderers)
	{
		if(renderers == null || renderers.Length == 0)
			return new Bounds(Vector3.zero, Vector3.zero);
		
		Bounds bounds = renderers[0].bounds;
		for(int i = 1; i < renderers.Length; i++)
		{
			bounds.Encapsulate(renderers[i].bounds);
		}
		return bounds;
	}
	
	/// <summary>
	/// Walks up from child to the ancestor directly under parent (child itself if it is a direct
	/// child); null if child is not below parent.
	/// </summary>
	public static Transform FindParentThatIsChildOfOtherTransform(Transform child, Transform parent)
	{
		Transform t = child;
		while(t != null && t.parent != parent)
		{
			t = t.parent;
		}
		return t;
	}
	
	/// <summary>
	/// Every descendant (not the parent itself) whose tag equals tag.
	/// </summary>
	public static List<GameObject> GetChildrenWithTag(Transform parent, string tag)
	{
		List<GameObject> children = new List<GameObject>();
		AddChildrenWithTag(parent, tag, false, children);
		return children;
	}
	
	/// <summary>
	/// Every descendant (not the parent itself) whose tag contains tag, e.g. "front" finds
	/// "front" and "frontNoCollide".
	/// </summary>
	public static List<GameObject> GetChildrenWithTagContains(Transform parent, string tag)
	{
		List<GameObject> children = new List<GameObject>();
		AddChildrenWithTag(parent, tag, true, children);
		return children;
	}
	
	private static void AddChildrenWithTag(Transform parent, string tag, bool contains, List<GameObject> children)
	{
		foreach(Transform child in parent)
		{
			if(contains ? child.tag.Contains(tag) : child.tag == tag)
			{
				children.Add(child.gameObject);
			}
			AddChildrenWithTag(child, tag, contains, children);
		}
	}
}

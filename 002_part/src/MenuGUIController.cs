using UnityEngine;

/// <summary>
/// The main menu's GUIController. GUIController's Start runs Init, so this adds the singleton that
/// dialogs and the phone link use to switch menu input and press buttons, and shows the level list
/// (its own camera and input) only on the level select screen.
/// </summary>
public class MenuGUIController : GUIController
{
	public static MenuGUIController singleton;

	void Awake()
	{
		singleton = this;
	}

	public override void GoToScreen(string screenName)
	{
		base.GoToScreen(screenName);
		LevelSelect.singleton.ToggleLevelList(screenName == "levelselect", screenName == "levelselect");
	}
}

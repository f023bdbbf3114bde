using UnityEngine;

/// <summary>
/// Base of every scene's menu script. The scene's GUIController raycasts the buttons and hands
/// each pressed button's action to DoButtonAction.
/// </summary>
public abstract class MenuController : MonoBehaviour
{
	public GUIController guiCtrl;

	public abstract void DoButtonAction(string action);
}

using UnityEngine;

/// <summary>
/// Adds nothing to GUIController; it exists as its own type for ObtaNo scenes.
/// </summary>
public class ObtaNoGUIController : GUIController {
}

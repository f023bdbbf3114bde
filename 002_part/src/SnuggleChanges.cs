/*
 * Applies per-platform changes to this object when the snuggle option is on, on Start or when
 * called again. A non-empty platform list can remove the object, or on Standalone hide its
 * renderer and button. Then the first entry matching the platform, or marked All, sets the shared
 * material, the local position and the TextMesh text.
 */
using UnityEngine;

public class SnuggleChanges : MonoBehaviour {
  public Platform[] restrictPlatform;
  public bool rendererSwitchOn = false;
  public bool dontFlipRenderer = false;
  public bool showForPress = false;

  /// <summary>
  /// The nested classes below are Serializable, so these arrays can be filled in the Unity
  /// inspector.
  /// </summary>
  public SnuggleMaterial[] snuggleMaterial;

  [System.Serializable]
  public class SnuggleMaterial {
    public Platform platform;
    public Material mat;
  }

  public LocalPositionSnuggle[] localPositionSnuggle;

  [System.Serializable]
  public class LocalPositionSnuggle {
    public Platform platform;
    public Vector3 localPosition;
  }

  public TextMeshTextPerPlatformSnuggle[] textMeshTextPerPlatformSnuggle;


  [System.Serializable]
  public class TextMeshTextPerPlatformSnuggle {
    public Platform platform;
    public string text;
  }

  void Start() {
    ApplySnuggleChanges(Options.SnuggleEnabled);
  }

  public void ApplySnuggleChanges(bool snuggleEnabled) {
    ApplySnuggleChanges(snuggleEnabled, false);
  }

  public void ApplySnuggleChanges(bool snuggleEnabled, bool doPress) {
    // This runs before the snuggle check, so a press can show the renderer even with snuggle off.
    if (doPress && showForPress) {
      renderer.enabled = true;
    }
    if (!snuggleEnabled)
      return;

    Platform platform = Utilities.platform;

    // A null or empty list means no restriction; an All entry allows every platform.
    if (restrictPlatform != null && restrictPlatform.Length > 0) {
      bool found = false;
      for (int i = 0; i < restrictPlatform.Length; ++i) {
        if (platform == restrictPlatform[i] || restrictPlatform[i] == Platform.All) {
          found = true;
          break;
        }
      }
      if (!found) {
        // Off Standalone the object is destroyed, with DestroyImmediate in the editor; on
        // Standalone it stays but is hidden and its Button disabled.
        if (Utilities.platform != Platform.Standalone) {
          if (Application.isEditor) {
            DestroyImmediate(gameObject);
          }
          else {
            Destroy(gameObject);
          }
        }
        else {
          // just disable GO
          if (gameObject.GetComponent<Renderer>() != null) {
            gameObject.GetComponent<Renderer>().enabled = false;
          }
          if (gameObject.GetComponent<Button>() != null) {
            gameObject.GetComponent<Button>().buttonEnabled = false;
          }
        }
        return;
      }
    }

    if (snuggleMaterial != null) {
      // Entries are checked in order and the first match wins, so a leading All entry overrides
      // later platform-specific ones; the two loops below follow the same rule.
      foreach (SnuggleMaterial t in snuggleMaterial) {
        if (platform == t.platform || t.platform == Platform.All) {
          renderer.sharedMaterial = t.mat;
          break;
        }
      }
    }

    if (localPositionSnuggle != null) {
      foreach (LocalPositionSnuggle t in localPositionSnuggle) {
        if (platform == t.platform || t.platform == Platform.All) {
          transform.localPosition = t.localPosition;
          break;
        }
      }
    }

    if (textMeshTextPerPlatformSnuggle != null) {
      foreach (TextMeshTextPerPlatformSnuggle t in textMeshTextPerPlatformSnuggle) {
        if (platform == t.platform || t.platform == Platform.All) {
          // This assumes a TextMesh on the same object whenever an entry matches.
          GetComponent<TextMesh>().text = t.text;
          break;
        }
      }
    }

    // The renderer is only switched on if snuggle is enabled and the platform passed the
    // restriction.
    if (rendererSwitchOn) {
      renderer.enabled = true;
    }
  }
}

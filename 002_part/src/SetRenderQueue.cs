/*
 * On Awake, writes a render queue value into the shared material of this object or of its direct
 * children.
 */
using UnityEngine;

public class SetRenderQueue : MonoBehaviour {

  public bool applyToChildren = false;
  /// <summary>
  /// Unity's Transparent queue starts at 3000.
  /// </summary>
  public int queue = 3000;

  // Use this for initialization
  void Awake() {
    if (renderer == null || renderer.sharedMaterial == null || applyToChildren) {
      // apply settings to children if they're selected too
      if (applyToChildren) {
        // Iterating a Transform visits only direct children, not deeper descendants.
        foreach (Transform o in transform) {
          if (o.renderer != null)
            o.renderer.sharedMaterial.renderQueue = queue;
        }
      }
      else {
        print("No renderer found on this GameObject. Check the applyToChildren box to apply settings to children " + gameObject.name);
      }
    }
    else {
      // Writing to sharedMaterial changes every object that uses that material.
      renderer.sharedMaterial.renderQueue = queue;
    }
  }

}

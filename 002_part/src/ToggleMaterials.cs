/*
 * Swaps this object's material between two assigned ones according to a flag.
 */
using UnityEngine;

public class ToggleMaterials : MonoBehaviour {
  public Material activeMaterial;
  public Material inactiveMaterial;

  Renderer rend;

  void Awake() {
    rend = renderer;
  }

  public void SetMaterial(bool _active) {
    rend.material = _active ? activeMaterial : inactiveMaterial;
  }
}

/*
 * Scrolls this object's own material texture on each enabled axis, adding offsetAmount per second
 * and wrapping each value below 1.
 */
using UnityEngine;

public class UVScroll : MonoBehaviour {
  public Vector2 offsetAmount;
  Vector2 offset;
  public bool x;
  public bool y;

  Material mat;

  void Awake() {
    mat = renderer.material;
  }

  void Update() {
    if (x) {
      offset.x += offsetAmount.x * Time.deltaTime;
      offset.x %= 1;
    }
    if (y) {
      offset.y += offsetAmount.y * Time.deltaTime;
      offset.y %= 1;
    }

    mat.mainTextureOffset = offset;
  }
}

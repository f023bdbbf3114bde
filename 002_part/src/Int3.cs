using UnityEngine;

[System.Serializable]
public class Int3 {
  public int x;
  public int y;
  public int z;

  public Int3(int _x, int _y, int _z) {
    x = _x;
    y = _y;
    z = _z;
  }

  /// <summary>
  /// Multiplies each component by the matching integer, so axes of 1 keep the value and 0 clear it.
  /// </summary>
  public static Vector3 ScaleVector3(Vector3 v, Int3 axes) {
    return new Vector3(v.x * axes.x, v.y * axes.y, v.z * axes.z);
  }
}

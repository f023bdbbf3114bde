/*
 * Holds a vector together with a transform as one serializable pair.
 */
using UnityEngine;

[System.Serializable]
public class VectorTransformPair {
  public Vector3 vec;
  public Transform t;
  public VectorTransformPair(Vector3 _vec, Transform transform) {
    vec = _vec;
    t = transform;
  }
}

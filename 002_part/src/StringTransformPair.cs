/*
 * Serializable pair of a name and a Transform, set together.
 */
using UnityEngine;

[System.Serializable]
public class StringTransformPair {
  public string name;
  public Transform t;
  public StringTransformPair(string _name, Transform transform) {
    name = _name;
    t = transform;
  }
}

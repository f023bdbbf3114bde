/*
 * Plain holder for a local position, rotation and scale set together.
 */
using UnityEngine;

public class TransformData {
  public Vector3 localPosition;
  public Quaternion localRotation;
  public Vector3 localScale;

  public TransformData(Vector3 pos, Quaternion rot, Vector3 scale) {
    localPosition = pos;
    localRotation = rot;
    localScale = scale;
  }
}

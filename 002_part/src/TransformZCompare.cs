/*
 * Orders vectors by z alone; vectors with equal z compare as equal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TransformZCompare : Comparer<Vector3> {

    public override int Compare(Vector3 x, Vector3 y)
    {
        return x.z.CompareTo(y.z);
    }
}

// Part of the stand-in for the Unity engine: Transform (hierarchy, local and world position, rotation, scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

		internal void SetParentRaw(Transform p)
		{
			if ((object)parentT != null) parentT.children.Remove(this);
			parentT = p;
			if ((object)p != null) p.children.Add(this);
		}
		// Keeps the world position, rotation and scale, as Unity does.
		public Transform parent
		{
			get { return parentT; }
			set
			{
				if (value == null) value = null;
				if ((object)value != null && value.IsChildOf(this)) { Debug.LogError("Cannot parent a transform under itself or its children"); return; }
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				SetParentRaw(value);
				position = p;
				rotation = r;
				localScale = (object)value == null ? s : Divide(s, value.lossyScale);
			}
		}
		public Transform root { get { Transform t = this; while ((object)t.parentT != null) t = t.parentT; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		/// <summary>
		/// Enumerates a copy of the child list taken when the loop starts, so reparenting a child
		/// inside the loop skips nothing. Unity's enumerator walks the live children by index, so
		/// there a child moved out makes the loop skip the next one.
		/// </summary>
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; (object)t != null; t = t.parentT) if ((object)t == (object)p) return true;
			return false;
		}
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children) if (!c.go.destroyed && c.go.name == part) { next = c; break; }
				if ((object)next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }

		public Vector3 position
		{
			get { return (object)parentT != null ? parentT.TransformPoint(lp) : lp; }
			set { lp = (object)parentT != null ? parentT.InverseTransformPoint(value) : value; }
		}
		public Quaternion rotation
		{
			get { return (object)parentT != null ? parentT.rotation * lr : lr; }
			set { lr = (object)parentT != null ? Quaternion.Inverse(parentT.rotation) * value : value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return (object)parentT != null ? Vector3.Scale(parentT.lossyScale, ls) : ls; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}
		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = lr * Vector3.Scale(ls, p) + lp;
			return (object)parentT != null ? parentT.TransformPoint(v) : v;
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = (object)parentT != null ? parentT.InverseTransformPoint(p) : p;
			return Divide(Quaternion.Inverse(lr) * (v - lp), ls);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		public void Rotate(Vector3 eulers) { lr = lr * Quaternion.Euler(eulers); }
	}
}

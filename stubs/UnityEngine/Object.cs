// Part of the stand-in for the Unity engine: Object, GameObject, Component, Behaviour, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class Object
	{
		static int nextId;
		internal int id = ++nextId;
		internal bool destroyed;
		string objName = "";

		public string name
		{
			get { Component c = this as Component; return (object)c != null && (object)c.go != null ? c.go.name : objName; }
			set { Component c = this as Component; if ((object)c != null && (object)c.go != null) c.go.name = value; else objName = value; }
		}
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
		public override int GetHashCode() { return id; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object o)
		{
			if (!IsNull(o)) Engine.pendingDestroy.Add(new KeyValuePair<Object, float>(o, Time.time));
		}
		public static void DestroyImmediate(Object o) { Engine.DestroyNow(o); }
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject g = o as GameObject ?? (o is Component ? ((Component)o).go : null);
			if ((object)g != null) g.transform.root.go.dontDestroy = true;
		}

		public static Object FindObjectOfType(Type t)
		{
			Object[] all = FindObjectsOfType(t);
			return all.Length > 0 ? all[0] : null;
		}
		public static Object[] FindObjectsOfType(Type t)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject g in Engine.objects)
			{
				// Only the object's own activeSelf is checked, not its parents. A child of an
				// inactive parent is still found here, while Unity leaves out any object that is
				// not active in the hierarchy.
				if (g.destroyed || !g.activeSelf) continue;
				if (t.IsInstanceOfType(g)) found.Add(g);
				foreach (Component c in g.components)
					if (!c.destroyed && t.IsInstanceOfType(c)) found.Add(c);
			}
			Array a = Array.CreateInstance(t, found.Count);
			for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
			return (Object[])a;
		}

		public static Object Instantiate(Object original) { return Clone(original, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }

		static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The thing you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).go : null);
			if ((object)src == null)
			{
				Object copy = original is Material ? new Material((Material)original) : (Object)original.MemberwiseClone();
				copy.id = ++nextId;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = null;
			Engine.Build(delegate
			{
				root = CloneTree(src, map);
				root.name = src.name + "(Clone)";
				root.transform.position = place ? position : src.transform.position;
				root.transform.rotation = place ? rotation : src.transform.rotation;
				foreach (KeyValuePair<Object, Object> p in map)
					if (p.Key is Component && !(p.Key is Transform)) CopyFields((Component)p.Key, (Component)p.Value, map);
			});
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(src.name);
			g.activeSelf = src.activeSelf;
			g.layer = src.layer;
			g.tag = src.tag;
			map[src] = g;
			map[src.transform] = g.transform;
			g.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component d = g.AddInternal(c.GetType());
				if (c is Behaviour) ((Behaviour)d).en = ((Behaviour)c).en;
				map[c] = d;
				Engine.Awaken(d);
			}
			foreach (Transform child in src.transform.children)
			{
				if (child.go.destroyed) continue;
				GameObject cg = CloneTree(child.go, map);
				cg.transform.SetParentRaw(g.transform);
				cg.transform.localPosition = child.localPosition;
				cg.transform.localRotation = child.localRotation;
				cg.transform.localScale = child.localScale;
			}
			return g;
		}

		// Copies what Unity would serialize: for game types the public fields; for the
		// engine's own components every field of a plain value, Object, array or list.
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				bool engine = t.Namespace == "UnityEngine";
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					// Game types copy only public fields. Unity also copies private fields marked
					// SerializeField, which keep their freshly constructed values here.
					if (!engine && !f.IsPublic) continue;
					object v;
					if (CopyValue(f.GetValue(src), engine, map, 0, out v)) f.SetValue(dst, v);
				}
			}
		}

		static bool CopyValue(object v, bool engine, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = v;
			if (v == null || v is string || v.GetType().IsValueType) return true;
			Object o = v as Object;
			if ((object)o != null) { Object m; if (map.TryGetValue(o, out m)) result = m; return true; }
			Array a = v as Array;
			if (a != null)
			{
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { object e; n.SetValue(CopyValue(a.GetValue(i), engine, map, depth + 1, out e) ? e : a.GetValue(i), i); }
				result = n;
				return true;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object x in (IList)v) { object e; l.Add(CopyValue(x, engine, map, depth + 1, out e) ? e : x); }
				result = l;
				return true;
			}
			if (engine || !t.IsDefined(typeof(SerializableAttribute), false) || depth > 7 || t.IsSubclassOf(typeof(Delegate))) return false;
			object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				object e;
				if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
				if (CopyValue(f.GetValue(v), false, map, depth + 1, out e)) f.SetValue(copy, e);
			}
			result = copy;
			return true;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool inScene = true, dontDestroy;
		internal bool activeSelf = true;
		Transform tr;
		public int layer;
		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			Engine.objects.Add(this);
			tr = (Transform)AddInternal(typeof(Transform));
		}

		public Transform transform { get { return tr; } }
		public bool active
		{
			get { return activeSelf; }
			set
			{
				if (activeSelf == value) return;
				activeSelf = value;
				if (!inScene) return;
				foreach (Component c in components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (!c.awoken) { if (value) Engine.Awaken(c); }
					else if ((object)b != null && b.en && !b.destroyed) Engine.Call(b, value ? "OnEnable" : "OnDisable");
					if (!value && (object)b != null) Engine.StopCoroutines(b, null);
				}
			}
		}
		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform child in tr.children.ToArray()) child.go.SetActiveRecursively(state);
		}

		internal Component AddInternal(Type t)
		{
			Component c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour && inScene) Engine.behaviours.Add((MonoBehaviour)c);
			return c;
		}
		public Component AddComponent(Type t)
		{
			Component c = AddInternal(t);
			Engine.Awaken(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type t)
		{
			foreach (Component c in components) if (!c.destroyed && t.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component[] GetComponents(Type t)
		{
			List<Component> l = new List<Component>();
			foreach (Component c in components) if (!c.destroyed && t.IsInstanceOfType(c)) l.Add(c);
			Array a = Array.CreateInstance(t, l.Count);
			for (int i = 0; i < l.Count; i++) a.SetValue(l[i], i);
			return (Component[])a;
		}
		public T[] GetComponents<T>() where T : Component { return (T[])GetComponents(typeof(T)); }
		public Component GetComponentInChildren(Type t)
		{
			Component[] all = GetComponentsInChildren(t, false);
			return all.Length > 0 ? all[0] : null;
		}
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive)
		{
			List<Component> l = new List<Component>();
			Collect(t, includeInactive, l);
			Array a = Array.CreateInstance(t, l.Count);
			for (int i = 0; i < l.Count; i++) a.SetValue(l[i], i);
			return (Component[])a;
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return (T[])GetComponentsInChildren(typeof(T), false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return (T[])GetComponentsInChildren(typeof(T), includeInactive); }
		/// <summary>
		/// Each object is judged only by its own activeSelf. With includeInactive false, a child
		/// whose own flag is set still counts even under an inactive parent, while Unity goes by
		/// activeInHierarchy and leaves such a child out.
		/// </summary>
		void Collect(Type t, bool includeInactive, List<Component> l)
		{
			if (destroyed) return;
			if (activeSelf || includeInactive)
				foreach (Component c in components) if (!c.destroyed && t.IsInstanceOfType(c)) l.Add(c);
			foreach (Transform child in tr.children) child.go.Collect(t, includeInactive, l);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		// Every MonoBehaviour on an active object gets it, enabled or not, as in Unity.
		bool Deliver(string methodName, object value)
		{
			if (destroyed || !activeSelf) return false;
			bool any = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) any |= Engine.Call((MonoBehaviour)c, methodName, value);
			return any;
		}

		/// <summary>
		/// Only activeSelf is checked, so an object under an inactive parent can be found. Unity's
		/// Find returns only objects that are active in the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				bool rootOnly = name.StartsWith("/");
				string[] parts = name.TrimStart('/').Split(new char[] { '/' }, 2);
				foreach (GameObject g in Engine.objects)
				{
					if (g.destroyed || g.name != parts[0] || (rootOnly && (object)g.tr.parentT != null)) continue;
					Transform t = parts.Length > 1 ? g.tr.Find(parts[1]) : g.tr;
					if ((object)t != null && t.go.activeSelf) return t.go;
				}
				return null;
			}
			foreach (GameObject g in Engine.objects)
				if (!g.destroyed && g.activeSelf && g.name == name) return g;
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken;
		// Engine components (audio sources, animations) act on awake here; MonoBehaviours get Awake instead.
		internal virtual void EngineAwake() { }

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public Renderer renderer { get { return go.renderer; } }
		public AudioSource audio { get { return go.audio; } }
		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public Collider collider { get { return go.collider; } }
		public Animation animation { get { return go.animation; } }
		public Camera camera { get { return go.camera; } }

		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return go.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		internal bool en = true;
		public bool enabled
		{
			get { return en; }
			set
			{
				if (en == value) return;
				en = value;
				if (this is MonoBehaviour && awoken && go.activeSelf && go.inScene && !destroyed)
					Engine.Call((MonoBehaviour)this, value ? "OnEnable" : "OnDisable");
			}
		}
	}
}

// Part of the stand-in for the Unity engine: the frame loop (Engine, the host side), MonoBehaviour, coroutines, Invoke and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static TextWriter Out = Console.Out;
		public static Func<string, bool, bool> SceneBuilder;
		public static List<string> SceneNames = new List<string>();
		public static string PrefsPath = Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "PlayerPrefs.txt";
		public static string ResourcesPath = FindResources();
		public static List<GUIRecord> GuiDrawn = new List<GUIRecord>();
		// Set by Application.Quit, for the host to stop on.
		public static bool QuitRequested;

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		static List<Component> pendingAwake = new List<Component>();
		static int buildDepth;
		internal static string pendingLoad;
		internal static bool pendingAdditive;
		static readonly object printLock = new object();

		static string FindResources()
		{
			foreach (string start in new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "002_part", "Resources"))) return Path.Combine(d.FullName, "002_part", "Resources");
			return Path.Combine("002_part", "Resources");
		}

		public static void Print(string line)
		{
			lock (printLock) Out.WriteLine("[t=" + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "] " + line);
		}

		public static void Build(Action build)
		{
			buildDepth++;
			try { build(); }
			finally { buildDepth--; }
			if (buildDepth > 0) return;
			Component[] list = pendingAwake.ToArray();
			pendingAwake.Clear();
			foreach (Component c in list) if (c.go.activeSelf) DoAwake(c);
		}

		// Removes an object and its children from the scene and keeps them as a template to Instantiate (a prefab).
		public static GameObject MakePrefab(GameObject g)
		{
			g.inScene = false;
			objects.Remove(g);
			foreach (Component c in g.components) if (c is MonoBehaviour) behaviours.Remove((MonoBehaviour)c);
			foreach (Transform child in g.transform.children) MakePrefab(child.go);
			return g;
		}

		internal static void Awaken(Component c)
		{
			if (!c.go.inScene) return;
			if (buildDepth > 0) pendingAwake.Add(c);
			else if (c.go.activeSelf) DoAwake(c);
		}
		static void DoAwake(Component c)
		{
			if (c.awoken || c.destroyed || !c.go.inScene) return;
			c.awoken = true;
			MonoBehaviour b = c as MonoBehaviour;
			if ((object)b == null) { c.EngineAwake(); return; }
			Call(b, "Awake");
			if (b.en && !b.destroyed && b.go.activeSelf) Call(b, "OnEnable");
		}

		public static void Step()
		{
			Input.BeginFrame();
			// Each Step counts as exactly 1/60 s of time, whatever time has really passed, unlike
			// Unity, which measures the real time between frames.
			Time.unscaled += 1f / 60;
			Time.dt = 1f / 60 * Time.scale;
			Time.t += Time.dt;
			Time.frames++;
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.started && b.awoken && !b.destroyed && b.en && b.go.activeSelf)
				{
					b.started = true;
					Call(b, "Start");
				}
			if (Time.fixedDt <= 0 || Time.scale <= 0) Time.fixedT = Time.t;
			else
				while (Time.fixedT + Time.fixedDt <= Time.t)
				{
					Time.fixedT += Time.fixedDt;
					Time.inFixed = true;
					try
					{
						SendAll("FixedUpdate");
						Physics.Simulate(Time.fixedDt);
						RunCoroutines(Phase.Fixed);
					}
					finally { Time.inFixed = false; }
				}
			SendAll("Update");
			RunInvokes();
			RunCoroutines(Phase.Update);
			SendAll("LateUpdate");
			GUI.BeginFrame();
			// OnGUI runs once per Step here, while Unity calls it once for each GUI event, with
			// separate layout and repaint passes in a frame.
			SendAll("OnGUI");
			GUI.EndFrame();
			DestroyDue();
			if (pendingLoad != null)
			{
				string name = pendingLoad;
				pendingLoad = null;
				Load(name, pendingAdditive);
			}
		}

		static void DestroyDue()
		{
			foreach (KeyValuePair<Object, float> p in pendingDestroy.ToArray())
				if (p.Value <= Time.t) { pendingDestroy.Remove(p); DestroyNow(p.Key); }
		}

		static void SendAll(string message)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.started && !b.destroyed && b.en && b.go.activeSelf && Methods(b.GetType(), message) != null) Call(b, message);
		}

		public static void LoadScene(string name)
		{
			pendingLoad = null;
			Load(name, false);
		}

		static void Load(string name, bool additive)
		{
			int index = SceneNames.IndexOf(name);
			if (!additive)
			{
				foreach (GameObject g in objects.ToArray())
					if (!g.destroyed && (object)g.transform.parentT == null && !g.dontDestroy) DestroyNow(g);
				Application.level = index;
				Application.levelName = name;
				Time.levelLoadTime = Time.t;
			}
			Print((additive ? "LoadLevelAdditive " : "LoadLevel ") + name);
			bool built = false;
			Build(delegate { built = SceneBuilder != null && SceneBuilder(name, additive); });
			if (!built) Print("Scene " + name + " is not built by the Player");
			// What the new scene's Awake destroyed (a duplicate singleton) gets no more messages.
			DestroyDue();
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.awoken && !b.destroyed && b.en && b.go.activeSelf) Call(b, "OnLevelWasLoaded", index);
			// A load asked for while this one ran (by an Awake) follows at once, so its objects exist in the next frame.
			if (pendingLoad != null)
			{
				string next = pendingLoad;
				pendingLoad = null;
				Load(next, pendingAdditive);
			}
		}

		public static void Reset()
		{
			foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
			objects.Clear();
			behaviours.Clear();
			pendingAwake.Clear();
			pendingDestroy.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingLoad = null;
			buildDepth = 0;
			Time.t = Time.dt = Time.fixedT = Time.unscaled = Time.levelLoadTime = 0;
			Time.scale = 1;
			Time.fixedDt = 0.02f;
			Time.frames = 0;
			Input.Reset();
			GuiDrawn = new List<GUIRecord>();
			Application.level = -1;
			Application.levelName = "";
			QuitRequested = false;
			Resources.cache.Clear();
			PlayerPrefs.Load();
		}

		internal static void DestroyNow(Object o)
		{
			if ((object)o == null || o.destroyed) return;
			GameObject g = o as GameObject;
			if ((object)g != null)
			{
				foreach (Component c in g.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
				foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.go);
				g.transform.SetParentRaw(null);
				g.transform.destroyed = true;
				g.destroyed = true;
				objects.Remove(g);
				return;
			}
			Component comp = o as Component;
			if ((object)comp == null) { o.destroyed = true; return; }
			if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
			MonoBehaviour b = comp as MonoBehaviour;
			if ((object)b != null && b.awoken && b.go.inScene)
			{
				if (b.en && b.go.activeSelf) Call(b, "OnDisable");
				Call(b, "OnDestroy");
			}
			comp.destroyed = true;
			comp.go.components.Remove(comp);
			if ((object)b != null) { behaviours.Remove(b); StopCoroutines(b, null); invokes.RemoveAll(delegate (Invocation i) { return i.owner == b; }); }
		}

		// Message methods: the most-derived class that declares the name wins (public or private).
		static Dictionary<KeyValuePair<Type, string>, MethodInfo[]> methodCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();
		internal static MethodInfo[] Methods(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo[] found;
			lock (methodCache)
			{
				if (methodCache.TryGetValue(key, out found)) return found;
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				{
					MethodInfo[] ms = Array.FindAll(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
						delegate (MethodInfo m) { return m.Name == name && !m.IsGenericMethodDefinition; });
					if (ms.Length > 0) found = ms;
				}
				methodCache[key] = found;
			}
			return found;
		}

		internal static bool Call(MonoBehaviour b, string name) { return Invoke(b, name, new object[0]); }
		internal static bool Call(MonoBehaviour b, string name, object arg) { return Invoke(b, name, new object[] { arg }); }
		static bool Invoke(MonoBehaviour b, string name, object[] args)
		{
			MethodInfo[] ms = Methods(b.GetType(), name);
			if (ms == null) return false;
			MethodInfo m = Array.Find(ms, delegate (MethodInfo x) { return x.GetParameters().Length == args.Length; })
				?? Array.Find(ms, delegate (MethodInfo x) { return x.GetParameters().Length == 0; }) ?? ms[0];
			int n = m.GetParameters().Length;
			object[] callArgs = new object[n];
			for (int i = 0; i < n && i < args.Length; i++) callArgs[i] = args[i];
			try
			{
				IEnumerator e = m.Invoke(b, callArgs) as IEnumerator;
				if (e != null) b.StartCoroutine(e);
			}
			catch (TargetInvocationException ex) { Print("Exception: " + ex.InnerException); }
			catch (ArgumentException ex) { Print("Exception: " + ex); }
			return true;
		}

		internal enum Phase { Fixed, Update }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (!owner.go.activeSelf)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.owner = owner;
			co.method = method;
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string method)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (co.owner == (object)owner && (method == null || co.method == method)) co.done = true;
			coroutines.RemoveAll(delegate (Coroutine co) { return co.done; });
		}

		// Runs the coroutine to its next yield; a yielded IEnumerator runs nested, and the parent goes on when it ends.
		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				if (co.stack.Count == 0) { co.done = true; return; }
				IEnumerator top = co.stack.Peek();
				bool more;
				object cur = null;
				try
				{
					more = top.MoveNext();
					if (more) cur = top.Current;
				}
				catch (Exception e) { Print("Exception: " + e); co.done = true; return; }
				if (!more) { co.stack.Pop(); continue; }
				IEnumerator nested = cur as IEnumerator;
				if (nested != null && !co.stack.Contains(nested)) { co.stack.Push(nested); continue; }
				co.wait = cur;
				co.frame = Time.frames;
				if (cur is WaitForSeconds) co.resumeAt = Time.t + ((WaitForSeconds)cur).seconds;
				return;
			}
		}

		static bool Ready(Coroutine co, Phase phase)
		{
			object w = co.wait;
			if (w is WaitForFixedUpdate) return phase == Phase.Fixed;
			if (phase != Phase.Update || co.frame >= Time.frames) return false;
			if (w is WaitForSeconds) return Time.t >= co.resumeAt;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is WWW) return ((WWW)w).isDone;
			return true;
		}

		static void RunCoroutines(Phase phase)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed) { co.done = true; continue; }
				if (Ready(co, phase)) Advance(co);
			}
			coroutines.RemoveAll(delegate (Coroutine co) { return co.done; });
		}

		internal class Invocation { public MonoBehaviour owner; public string method; public float due; }

		internal static void Schedule(MonoBehaviour owner, string method, float delay)
		{
			MethodInfo[] ms = Methods(owner.GetType(), method);
			if (ms == null)
			{
				Print("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
				return;
			}
			Invocation i = new Invocation();
			i.owner = owner; i.method = method; i.due = Time.time + delay;
			invokes.Add(i);
		}

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.due > Time.t || !invokes.Contains(i)) continue;
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				invokes.Remove(i);
				if (i.owner.go.activeSelf) Call(i.owner, i.method);
			}
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string method;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal object wait;
		internal float resumeAt;
		internal int frame;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		/// <summary>
		/// This flag changes nothing in this stub, unlike Unity, which skips the layout pass of
		/// OnGUI when it is false.
		/// </summary>
		public bool useGUILayout = true;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo[] ms = Engine.Methods(GetType(), methodName);
			MethodInfo m = ms == null ? null : Array.Find(ms, delegate (MethodInfo x) { return typeof(IEnumerator).IsAssignableFrom(x.ReturnType); });
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 1 ? new object[] { value } : new object[0];
			IEnumerator routine;
			try { routine = (IEnumerator)m.Invoke(this, args); }
			catch (TargetInvocationException ex) { Engine.Print("Exception: " + ex.InnerException); return null; }
			return Engine.Start(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }

		public void Invoke(string methodName, float time) { Engine.Schedule(this, methodName, time); }
		public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(delegate (Engine.Invocation i) { return i.owner == (object)this && i.method == methodName; }); }
		public bool IsInvoking(string methodName) { return Engine.invokes.Exists(delegate (Engine.Invocation i) { return i.owner == (object)this && i.method == methodName; }); }
	}

	public static class Time
	{
		internal static float t, dt, fixedT, unscaled, levelLoadTime, scale = 1, fixedDt = 0.02f;
		internal static int frames;
		internal static bool inFixed;
		public static float time { get { return inFixed ? fixedT : t; } }
		public static float deltaTime { get { return inFixed ? fixedDt : dt; } }
		public static float fixedDeltaTime { get { return fixedDt; } set { fixedDt = value; } }
		public static float timeScale { get { return scale; } set { scale = value; } }
		/// <summary>
		/// This is the sum of the fixed 1/60 s steps, unaffected by timeScale, unlike Unity, which
		/// reads the real clock.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaled; } }
		public static float timeSinceLevelLoad { get { return t - levelLoadTime; } }
		public static int frameCount { get { return frames; } }
	}
}

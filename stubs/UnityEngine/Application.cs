// Part of the stand-in for the Unity engine: Application, Screen, Debug, Gizmos, PlayerPrefs, Resources, TextAsset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WiiPlayer = 6, WindowsEditor = 7, IPhonePlayer = 8, PS3 = 9, XBOX360 = 10, Android = 11
	}

	public static class Application
	{
		internal static int level = -1;
		internal static string levelName = "";
		public static int loadedLevel { get { return level; } }
		public static string loadedLevelName { get { return levelName; } }
		/// <summary>
		/// Platform and web-player checks give fixed values in this stub; Unity reports the
		/// platform actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsWebPlayer; } }
		public static bool isEditor { get { return false; } }
		public static bool isWebPlayer { get { return true; } }

		public static void LoadLevel(string name) { Engine.pendingLoad = name; Engine.pendingAdditive = false; }
		public static void LoadLevel(int index)
		{
			if (index < 0 || index >= Engine.SceneNames.Count) { Debug.LogError("Level index " + index + " out of range"); return; }
			LoadLevel(Engine.SceneNames[index]);
		}
		public static void LoadLevelAdditive(string name) { Engine.pendingLoad = name; Engine.pendingAdditive = true; }
		/// <summary>
		/// The URL is only printed here; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Engine.Print("OpenURL " + url); }
		public static void ExternalEval(string script) { Engine.Print("ExternalEval " + script); }
		public static void Quit()
		{
			foreach (MonoBehaviour b in Engine.behaviours.ToArray())
				if (b.awoken && !b.destroyed && b.en && b.go.activeSelf) Engine.Call(b, "OnApplicationQuit");
			PlayerPrefs.Save();
			Engine.Print("Quit");
			Engine.QuitRequested = true;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 1024 by 768, unlike Unity, which gives the real screen size.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static bool showCursor { get; set; } = true;
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Print("" + message); }
		public static void LogWarning(object message) { Engine.Print("Warning: " + message); }
		public static void LogError(object message) { Engine.Print("Error: " + message); }
	}

	public static class Gizmos
	{
		/// <summary>
		/// Nothing is drawn in this stub.
		/// </summary>
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	// One line per key: type letter (i, s), key, value, tab separated, with \ \t \n \r escaped.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static Dictionary<string, object> Prefs { get { if (prefs == null) Load(); return prefs; } }

		internal static void Load()
		{
			prefs = new Dictionary<string, object>();
			if (!File.Exists(Engine.PrefsPath)) return;
			foreach (string line in File.ReadAllLines(Engine.PrefsPath, Encoding.UTF8))
			{
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string key = Unescape(p[1]), v = Unescape(p[2]);
				int i;
				if (p[0] == "i" && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) prefs[key] = i;
				else if (p[0] == "s") prefs[key] = v;
			}
		}
		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> p in Prefs)
			{
				string type = p.Value is int ? "i" : "s";
				string v = Convert.ToString(p.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(p.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			File.WriteAllText(Engine.PrefsPath, sb.ToString(), new UTF8Encoding(false));
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return Prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return Prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static void SetInt(string key, int value) { Prefs[key] = value; }
		public static void SetString(string key, string value) { Prefs[key] = value ?? ""; }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { Prefs.Remove(key); }
		public static void DeleteAll() { Prefs.Clear(); }
		// Host side: every key and value, for the Player's prefs command.
		public static List<KeyValuePair<string, object>> All { get { return new List<KeyValuePair<string, object>>(Prefs); } }
	}

	public class TextAsset : Object
	{
		internal string content = "";
		public string text { get { return content; } }
		public byte[] bytes { get { return Encoding.UTF8.GetBytes(content); } }
		public override string ToString() { return content; }
	}

	public static class Resources
	{
		internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();

		// Text assets come from files; any other name gives a blank placeholder of the type asked for.
		public static Object Load(string path, Type type)
		{
			if (type.IsAssignableFrom(typeof(TextAsset)))
				foreach (string ext in new string[] { ".xml", ".txt" })
				{
					string file = Path.Combine(Engine.ResourcesPath, path + ext);
					if (File.Exists(file))
					{
						TextAsset t = new TextAsset();
						t.name = Path.GetFileName(path);
						t.content = File.ReadAllText(file);
						return t;
					}
				}
			// Names that are not text assets get a new blank object of the requested type, cached
			// per type and path, where Unity gives null for a path with no asset.
			if (type == typeof(TextAsset)) return null;
			string key = type.FullName + ":" + path;
			Object o;
			if (cache.TryGetValue(key, out o) && o) return o;
			string name = Path.GetFileName(path);
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject g = Engine.MakePrefab(new GameObject(name));
				o = type == typeof(GameObject) ? (Object)g : type.IsAssignableFrom(typeof(Transform)) ? g.transform : g.AddComponent(type);
			}
			else
			{
				if (type == typeof(Texture)) type = typeof(Texture2D);
				o = (Object)Activator.CreateInstance(type, true);
				o.name = name;
			}
			cache[key] = o;
			return o;
		}
	}
}

// The Player's typed commands (README.md): each drives the engine stand-in's input and frame loop.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Player
{
	public static class Commands
	{
		/// <summary>
		/// Set by the quit command; the input loops in Program check it to stop reading further
		/// lines.
		/// </summary>
		public static bool QuitAsked;
		/// <summary>
		/// Once the realtime command sets it, it stays on for the rest of the run, and Frames
		/// sleeps 16 ms after each step (1000 / 60 in integer division), or about 62.5 frames a
		/// second.
		/// </summary>
		static bool realTime;
		const float framesPerSecond = 60f;

		public static void Run(string line)
		{
			// Blank lines and lines starting with # are skipped before the echo, so they leave no
			// trace in the output.
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				return;
			}
			// Splits off the verb at the first run of spaces and keeps the rest whole; "drag 10 20
			// 300 20" gives verb "drag" and arg "10 20 300 20".
			string[] parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			string arg = parts.Length > 1 ? parts[1].Trim() : "";
			Engine.Out.WriteLine("> " + line);
			switch (parts[0].ToLowerInvariant())
			{
				// Seconds become frames at 60 a second, rounded; "wait 0.5" steps 30 frames and
				// "wait 3" steps 180.
				case "wait": Frames((int)Math.Round(Number(arg) * framesPerSecond)); break;
				// A fractional count is truncated, so "frames 2.9" steps 2.
				case "frames": Frames((int)Number(arg)); break;
				case "click":
					string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					Click(Number(xy[0]), Number(xy[1]));
					break;
				case "press": Press(arg); break;
				case "drag":
					string[] d = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					Drag(Number(d[0]), Number(d[1]), Number(d[2]), Number(d[3]), d.Length > 4 ? Number(d[4]) : 0.2f);
					break;
				case "key": Key(arg, 0); break;
				case "hold":
					// The seconds come after the last space; "hold Space 0.5" holds Space for 30
					// frames.
					int space = arg.LastIndexOf(' ');
					Key(arg.Substring(0, space), Number(arg.Substring(space + 1)));
					break;
				case "axis":
					int at = arg.LastIndexOf(' ');
					Input.SetAxis(arg.Substring(0, at), Number(arg.Substring(at + 1)));
					break;
				// The frame lets the game read the typed text before the next command.
				case "type": Input.TypeText(arg); Frames(1); break;
				case "gui": Gui(); break;
				case "show": Show(arg); break;
				case "prefs": Prefs(); break;
				case "scene": SceneList(); break;
				case "load": Application.LoadLevel(arg); Frames(1); break;
				case "quit": Application.Quit(); QuitAsked = true; break;
				// Beside a phone (stubs/Phone): waits and frames from here on take real time, as the phone's do.
				case "realtime": realTime = true; break;
				// The phone's side (the ObtaNoController scene): one finger on the screen, or none; the game at the other
				// end of the phone's controller layer connects, disconnects or says TEXT.
				case "touch":
					string[] finger = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					Input.SetTouches(new Touch[] { new Touch { position = new Vector2(Number(finger[0]), Number(finger[1])) } });
					break;
				case "notouch": Input.SetTouches(null); break;
				case "game":
					// Anything else after "game" only prints the usage line and changes no state.
					if (arg == "connect" || arg == "disconnect") PhoneNative.PhoneLayer.Connect(arg == "connect");
					else if (arg.StartsWith("says ")) PhoneNative.PhoneLayer.FromGame(arg.Substring(5));
					else Engine.Out.WriteLine("game connect | game disconnect | game says TEXT");
					break;
				default: Engine.Out.WriteLine("unknown command: " + parts[0]); break;
			}
		}

		static float Number(string s)
		{
			// The invariant culture makes "0.5" parse the same on any machine; text that is not a
			// number throws out of Run uncaught.
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		public static void Frames(int n)
		{
			// A count of zero or less steps nothing.
			for (int i = 0; i < n; i++)
			{
				Engine.Step();
				if (realTime) System.Threading.Thread.Sleep(1000 / 60);
			}
		}

		/// <summary>
		/// The press and the release fall in separate frames, so the game sees the button go down
		/// and then up; a click costs two frames.
		/// </summary>
		public static void Click(float x, float y)
		{
			Input.SetMousePosition(new Vector3(x, y, 0));
			Input.SetMouseButton(0, true);
			Frames(1);
			Input.SetMouseButton(0, false);
			Frames(1);
		}

		// Left mouse down at (x1, y1), moved while held to (x2, y2) in even steps over the given seconds, released there.
		public static void Drag(float x1, float y1, float x2, float y2, float seconds)
		{
			// Defaults to 0.2 s in Run, which gives 12 steps. The first frame sees the start
			// point; each later frame moves 1/n closer. For 0 to 120 with n = 12, x runs 0, 10,
			// and so on up to 110, then one held frame at 120, then the release frame: n + 2
			// frames in all.
			int n = Math.Max(1, (int)Math.Round(seconds * framesPerSecond));
			Input.SetMousePosition(new Vector3(x1, y1, 0));
			Input.SetMouseButton(0, true);
			for (int i = 1; i <= n; i++)
			{
				Frames(1);
				Input.SetMousePosition(new Vector3(x1 + (x2 - x1) * i / n, y1 + (y2 - y1) * i / n, 0));
			}
			Frames(1);
			Input.SetMouseButton(0, false);
			Frames(1);
		}

		// Clicks the screen point of the Button whose action is given, as seen by the camera of a
		// GUIController that has it on screen.
		public static void Press(string action)
		{
			foreach (Button b in (Button[])UnityEngine.Object.FindObjectsOfType(typeof(Button)))
			{
				// Buttons with another action, inactive ones and those without a collider cannot
				// be clicked, so they are passed over.
				if (b.action != action || !b.gameObject.active || b.collider == null)
				{
					continue;
				}
				foreach (GUIController g in (GUIController[])UnityEngine.Object.FindObjectsOfType(typeof(GUIController)))
				{
					if (g.cam == null)
					{
						continue;
					}
					Vector3 p = g.cam.WorldToScreenPoint(b.collider.bounds.center);
					// z > 0 keeps points in front of the camera; the screen edges count as on
					// screen. The first camera that sees the button gets the click.
					if (p.z > 0 && p.x >= 0 && p.y >= 0 && p.x <= Screen.width && p.y <= Screen.height)
					{
						Click(p.x, p.y);
						return;
					}
				}
			}
			Engine.Out.WriteLine("no button on screen with action " + action);
		}

		static void Key(string name, float seconds)
		{
			KeyCode code;
			// The key name is matched case-insensitively against KeyCode, so "space" works.
			if (!Enum.TryParse(name, true, out code))
			{
				Engine.Out.WriteLine("unknown key: " + name);
				return;
			}
			Input.SetKey(code, true);
			// Held for at least one frame, so "key" (0 seconds) still gives one down frame before
			// the release frame.
			Frames(Math.Max(1, (int)Math.Round(seconds * framesPerSecond)));
			Input.SetKey(code, false);
			Frames(1);
		}

		static void Gui()
		{
			foreach (GUIRecord r in Engine.GuiDrawn)
			{
				Engine.Out.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0} ({1:0},{2:0},{3:0},{4:0}) {5}",
					r.kind, r.rect.x, r.rect.y, r.rect.width, r.rect.height, r.text));
			}
		}

		static void Show(string path)
		{
			GameObject go = GameObject.Find(path);
			if (go == null)
			{
				Engine.Out.WriteLine("no object " + path);
				return;
			}
			Engine.Out.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0} active={1} position=({2:0.00}, {3:0.00}, {4:0.00})",
				go.name, go.active, go.transform.position.x, go.transform.position.y, go.transform.position.z));
			foreach (Component c in go.GetComponents(typeof(Component)))
			{
				// A text mesh shows its text, a renderer whether it draws and its material, an audio source its volume.
				TextMesh text = c as TextMesh;
				Renderer rend = c as Renderer;
				AudioSource source = c as AudioSource;
				Engine.Out.WriteLine("  " + c.GetType().Name + (text != null ? " \"" + text.text + "\"" : "")
					+ (rend != null ? " enabled=" + rend.enabled + " material=" + (rend.sharedMaterial != null ? rend.sharedMaterial.name : "none") : "")
					+ (source != null ? " volume=" + source.volume.ToString("0.00", CultureInfo.InvariantCulture) : ""));
			}
		}

		static void Prefs()
		{
			// Sorting keys ordinally keeps the listing in the same order from run to run.
			foreach (var pair in PlayerPrefs.All.OrderBy(p => p.Key, StringComparer.Ordinal))
			{
				Engine.Out.WriteLine("  " + pair.Key + " = " + pair.Value);
			}
		}

		static void SceneList()
		{
			Engine.Out.WriteLine("  scene " + Application.loadedLevelName + " (" + Application.loadedLevel + ")");
			foreach (GameObject go in (GameObject[])UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
			{
				// Only root objects are listed; their children are left out.
				if (go.transform.parent == null)
				{
					Engine.Out.WriteLine("  " + go.name + (go.active ? "" : " (inactive)"));
				}
			}
		}
	}
}

// Part of the stand-in for the Unity engine: Input (fed by the host through its Set* methods), KeyCode, Touch.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Vector3 mouse;
		static bool[] mouseHeld = new bool[3], mousePrev = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
		static HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysPrev = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static Touch[] touchList = new Touch[0];
		static Vector3 accel;
		static string textPending = "", text = "";

		public static void SetMousePosition(Vector3 screenPos) { mouse = screenPos; }
		public static void SetMouseButton(int button, bool held) { mouseHeld[button] = held; }
		public static void SetKey(KeyCode key, bool held) { if (held) keysHeld.Add(key); else keysHeld.Remove(key); }
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetTouches(Touch[] touches) { touchList = touches ?? new Touch[0]; }
		public static void TypeText(string s) { textPending += s; }

		internal static void BeginFrame()
		{
			for (int i = 0; i < 3; i++)
			{
				mouseDown[i] = mouseHeld[i] && !mousePrev[i];
				mouseUp[i] = !mouseHeld[i] && mousePrev[i];
				mousePrev[i] = mouseHeld[i];
			}
			keysDown = new HashSet<KeyCode>(keysHeld); keysDown.ExceptWith(keysPrev);
			keysUp = new HashSet<KeyCode>(keysPrev); keysUp.ExceptWith(keysHeld);
			keysPrev = new HashSet<KeyCode>(keysHeld);
			text = (keysDown.Contains(KeyCode.Backspace) ? "\b" : "") + textPending; textPending = "";
		}
		internal static void Reset()
		{
			mouse = accel = Vector3.zero;
			mouseHeld = new bool[3]; mousePrev = new bool[3]; mouseDown = new bool[3]; mouseUp = new bool[3];
			keysHeld.Clear(); keysPrev.Clear(); keysDown.Clear(); keysUp.Clear();
			axes.Clear();
			touchList = new Touch[0];
			text = textPending = "";
		}

		public static Vector3 mousePosition { get { return mouse; } }
		public static bool GetMouseButton(int button) { return mousePrev[button]; }
		public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
		public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }
		public static bool GetKey(KeyCode key) { return keysPrev.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
		public static string inputString { get { return text; } }

		// A set axis wins while it is not 0; else Unity's default key mapping.
		public static float GetAxisRaw(string name)
		{
			float v;
			if (axes.TryGetValue(name, out v) && v != 0) return v;
			switch (name)
			{
				case "Horizontal": return Keys(KeyCode.RightArrow, KeyCode.D) - Keys(KeyCode.LeftArrow, KeyCode.A);
				case "Vertical": return Keys(KeyCode.UpArrow, KeyCode.W) - Keys(KeyCode.DownArrow, KeyCode.S);
			}
			// An axis name that is neither set nor mapped gives 0 in this stub, unlike Unity,
			// which throws an ArgumentException for an axis that is not set up.
			return 0;
		}
		/// <summary>
		/// No smoothing is applied, so this equals GetAxisRaw, unlike Unity, which eases GetAxis
		/// toward the raw value.
		/// </summary>
		public static float GetAxis(string name) { return GetAxisRaw(name); }
		static float Keys(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1 : 0; }

		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
		public static int touchCount { get { return touchList.Length; } }
		public static Touch GetTouch(int index) { return touchList[index]; }
		/// <summary>
		/// No Set method feeds this, so it stays zero, unlike Unity, which reports the device's
		/// accelerometer.
		/// </summary>
		public static Vector3 acceleration { get { return accel; } }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		RightAlt = 307, LeftAlt = 308, RightApple = 309, LeftApple = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313,
		Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}
}

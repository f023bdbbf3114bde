// Part of the stand-in for the Unity engine: the immediate-mode GUI (GUI, GUILayout, GUIUtility, GUIStyle, GUISkin, Event).
// Each call records what it drew (kind, screen rect, text) for the host; buttons and text fields take the frame's input.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public struct GUIRecord
	{
		public string kind;
		public Rect rect;
		public string text;
	}

	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public enum EventType { ScrollWheel = 6 }

	public class GUIStyle
	{
	}

	public class GUISkin : Object
	{
	}

	public sealed class Event
	{
		public EventType type;
		public Vector2 delta;

		public static Event current { get { return GUI.currentEvent; } }
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		public static Color color = Color.white;
		public static bool enabled = true;
		public static GUISkin skin;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		internal static Event currentEvent = new Event();
		static List<GUIRecord> drawn = new List<GUIRecord>();
		// Each open group, scroll view or window: where its (0,0) lies on screen, and the screen rect it clips to.
		static readonly List<Vector2> origins = new List<Vector2>();
		static readonly List<Rect> clips = new List<Rect>();
		static bool clickUsed;
		static int fieldCount;
		static int focusedField = -1;
		static float layoutY;

		internal static void BeginFrame()
		{
			drawn = new List<GUIRecord>();
			origins.Clear();
			clips.Clear();
			clickUsed = false;
			fieldCount = 0;
			layoutY = 0;
			color = Color.white;
			enabled = true;
			matrix = Matrix4x4.identity;

			Event e = new Event();
			float wheel = Input.GetAxis("Mouse ScrollWheel");
			if (wheel != 0)
			{
				e.type = EventType.ScrollWheel;
				e.delta = new Vector2(0, -wheel * 30);
			}
			currentEvent = e;
		}

		internal static void EndFrame()
		{
			if (focusedField >= fieldCount)
				focusedField = -1;
			Engine.GuiDrawn = drawn;
		}

		static Vector2 MousePosition()
		{
			Vector3 m = Input.mousePosition;
			return new Vector2(m.x, Screen.height - m.y);
		}

		static Rect ToScreen(Rect r)
		{
			Vector2 o = origins.Count > 0 ? origins[origins.Count - 1] : Vector2.zero;
			return new Rect(r.x + o.x, r.y + o.y, r.width, r.height);
		}

		static bool MouseIn(Rect screenRect)
		{
			Vector2 p = MousePosition();
			return screenRect.Contains(p) && (clips.Count == 0 || clips[clips.Count - 1].Contains(p));
		}

		static Rect Record(string kind, Rect screenRect, string text)
		{
			drawn.Add(new GUIRecord { kind = kind, rect = screenRect, text = text ?? string.Empty });
			return screenRect;
		}

		static void Push(Vector2 origin, Rect clip)
		{
			if (clips.Count > 0)
			{
				Rect c = clips[clips.Count - 1];
				float xMin = Mathf.Max(c.xMin, clip.xMin), yMin = Mathf.Max(c.yMin, clip.yMin);
				clip = new Rect(xMin, yMin, Mathf.Max(0, Mathf.Min(c.xMax, clip.xMax) - xMin), Mathf.Max(0, Mathf.Min(c.yMax, clip.yMax) - yMin));
			}
			origins.Add(origin);
			clips.Add(clip);
		}

		static void Pop()
		{
			if (origins.Count == 0)
				return;
			origins.RemoveAt(origins.Count - 1);
			clips.RemoveAt(clips.Count - 1);
		}

		static string TextureName(Texture image)
		{
			return image != null ? image.name : string.Empty;
		}

		public static void Label(Rect position, string text) { Record("Label", ToScreen(position), text); }
		/// <summary>
		/// The style argument is ignored in this stub and the record is the same as the unstyled
		/// overload's, while Unity draws the label with that style.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) { Record("Label", ToScreen(position), text); }

		public static void Box(Rect position, string text) { Record("Box", ToScreen(position), text); }
		public static void Box(Rect position, string text, GUIStyle style) { Record("Box", ToScreen(position), text); }

		public static void DrawTexture(Rect position, Texture image) { Record("Texture", ToScreen(position), TextureName(image)); }
		/// <summary>
		/// The scale mode and alpha blending arguments are ignored in this stub, so only the rect
		/// and the texture's name are recorded, while Unity scales and blends the image by them.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { DrawTexture(position, image); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { DrawTexture(position, image); }

		public static bool Button(Rect position, string text) { return DoButton(position, text); }
		public static bool Button(Rect position, string text, GUIStyle style) { return DoButton(position, text); }
		public static bool Button(Rect position, Texture image) { return DoButton(position, TextureName(image)); }

		// True in the frame the left button goes up over the button; the first button hit takes the click, as Unity uses the event.
		static bool DoButton(Rect position, string text)
		{
			Rect r = Record("Button", ToScreen(position), text);
			if (!enabled || clickUsed || !Input.GetMouseButtonUp(0) || !MouseIn(r))
				return false;
			clickUsed = true;
			Engine.Print("GUI click " + text);
			return true;
		}

		public static string TextField(Rect position, string text) { return DoTextField("TextField", position, text, false); }
		public static string TextArea(Rect position, string text) { return DoTextField("TextArea", position, text, true); }

		// The focused field is the last one pressed on; until one is, the first drawn in the frame.
		static string DoTextField(string kind, Rect position, string text, bool multiline)
		{
			Rect r = ToScreen(position);
			int id = fieldCount++;
			if (enabled && Input.GetMouseButtonDown(0) && MouseIn(r))
				focusedField = id;
			string typed = Input.inputString;
			if (enabled && id == (focusedField >= 0 ? focusedField : 0) && !string.IsNullOrEmpty(typed))
			{
				StringBuilder sb = new StringBuilder(text ?? string.Empty);
				foreach (char c in typed)
				{
					if (c == '\b')
					{
						if (sb.Length > 0)
							sb.Length--;
					}
					else if (c == '\n' || c == '\r')
					{
						if (multiline)
							sb.Append('\n');
					}
					else
						sb.Append(c);
				}
				text = sb.ToString();
			}
			Record(kind, r, text);
			return text;
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			Rect r = Record("Window", ToScreen(clientRect), text);
			Push(new Vector2(r.x, r.y), r);
			func(id);
			Pop();
			return clientRect;
		}

		public static void BeginGroup(Rect position)
		{
			Rect r = ToScreen(position);
			Push(new Vector2(r.x, r.y), r);
		}

		public static void EndGroup() { Pop(); }

		// The wheel over the view scrolls it (20 px per unit of Event.delta, as Unity's scroll view), kept within the view rect.
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
		{
			Rect r = ToScreen(position);
			if (currentEvent.type == EventType.ScrollWheel && MouseIn(r))
			{
				scrollPosition.x = Mathf.Clamp(scrollPosition.x + currentEvent.delta.x * 20, 0, Mathf.Max(0, viewRect.width - position.width));
				scrollPosition.y = Mathf.Clamp(scrollPosition.y + currentEvent.delta.y * 20, 0, Mathf.Max(0, viewRect.height - position.height));
			}
			Push(new Vector2(r.x - scrollPosition.x - viewRect.x, r.y - scrollPosition.y - viewRect.y), r);
			return scrollPosition;
		}

		public static void EndScrollView() { Pop(); }

		// GUILayout: one plain column of 20 px rows from the top of the current group, as wide as the group (or the screen).
		internal static void LayoutLabel(string text)
		{
			float width = clips.Count > 0 ? clips[clips.Count - 1].width : Screen.width;
			Record("Label", ToScreen(new Rect(0, layoutY, width, 20)), text);
			layoutY += 20;
		}
	}

	public static class GUILayout
	{
		public static void Label(string text) { GUI.LayoutLabel(text); }
		public static void Label(string text, GUIStyle style) { GUI.LayoutLabel(text); }
	}

	public static class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			Vector3 pivot = new Vector3(pivotPoint.x, pivotPoint.y, 0);
			// GUI.matrix changes here but no record applies it, so recorded rects stay unrotated,
			// unlike Unity, which draws through the matrix.
			GUI.matrix = Matrix4x4.TRS(pivot, Quaternion.Euler(0, 0, angle), Vector3.one) * Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}
}

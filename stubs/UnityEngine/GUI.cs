// Stand-in for the Unity engine: the immediate-mode GUI. Controls record what they drew in
// EngineHost.Drawn (rect on the screen, clipped to the current group); a click is a press and a release
// of the left button over the same enabled control (the first such control in drawing order takes it).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Only five of Unity's nine anchors, numbered 0 to 4 here, so a cast to or from int gives
	/// other values than in Unity, where MiddleLeft is 3 and LowerRight is 8.
	/// </summary>
	public enum TextAnchor { UpperLeft, MiddleLeft, MiddleCenter, MiddleRight, LowerRight }

	public enum TextClipping { Overflow }

	public enum ScaleMode { StretchToFill }

	public enum FontStyle { Normal }

	public class GUIContent
	{
		public string text = string.Empty;

		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;

		internal GUIStyleState Copy() { return new GUIStyleState { background = background, textColor = textColor }; }
	}

	public class GUIStyle
	{
		public string name = string.Empty;
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
		public GUIStyleState onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState();
		public GUIStyleState focused = new GUIStyleState(), onFocused = new GUIStyleState();
		public RectOffset border = new RectOffset(), padding = new RectOffset(), margin = new RectOffset(), overflow = new RectOffset();
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public TextClipping clipping;
		public bool wordWrap;
		public bool richText = true;
		public float fixedWidth, fixedHeight;
		public bool stretchWidth = true, stretchHeight;
		public Vector2 contentOffset;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			if (other == null)
			{
				return;
			}
			name = other.name;
			normal = other.normal.Copy(); hover = other.hover.Copy(); active = other.active.Copy();
			onNormal = other.onNormal.Copy(); onHover = other.onHover.Copy(); onActive = other.onActive.Copy();
			focused = other.focused.Copy(); onFocused = other.onFocused.Copy();
			border = Copy(other.border); padding = Copy(other.padding); margin = Copy(other.margin); overflow = Copy(other.overflow);
			font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle;
			alignment = other.alignment; clipping = other.clipping; wordWrap = other.wordWrap; richText = other.richText;
			fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
			stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight; contentOffset = other.contentOffset;
		}

		private static RectOffset Copy(RectOffset r) { return new RectOffset(r.left, r.right, r.top, r.bottom); }

		/// <summary>
		/// A fixed formula from fontSize (16 when it is 0), where Unity takes the line height from
		/// the font's metrics.
		/// </summary>
		public float lineHeight { get { return fontSize > 0 ? fontSize + 4 : 16; } }

		private float CharWidth { get { return fontSize > 0 ? fontSize * 0.5f : 7f; } }

		// Explicit lines, and with wordWrap the lines wrapped at the width.
		private int CountLines(string text, float width)
		{
			int lines = 0;
			int perLine = Math.Max(1, (int)((width - padding.horizontal) / CharWidth));
			foreach (string line in (text ?? string.Empty).Split('\n'))
			{
				lines += wordWrap && width > 0 ? Math.Max(1, (line.Length + perLine - 1) / perLine) : 1;
			}
			return lines;
		}

		/// <summary>
		/// Unlike Unity, which measures glyphs of the font, this counts characters of fixed width:
		/// with fontSize 0, no padding, wordWrap on, width 70 and 25 characters on one line,
		/// perLine is 70 / 7 = 10, so 3 lines and a height of 3 * 16 = 48.
		/// </summary>
		public float CalcHeight(GUIContent content, float width)
		{
			if (fixedHeight > 0)
			{
				return fixedHeight;
			}
			string text = content == null ? string.Empty : content.text;
			return CountLines(text, width) * lineHeight + padding.vertical;
		}
	}

	public class GUISkin : Object
	{
		public Font font;
	}

	public static class GUI
	{
		public static bool enabled { get; set; } = true;
		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static int depth { get; set; }
		public static bool changed { get; set; }

		private static GUISkin skin_;
		public static GUISkin skin { get { return skin_ ?? (skin_ = new GUISkin()); } set { skin_ = value; } }

		// The groups: offset in GUI coordinates, clip on the screen.
		private static readonly List<(Vector2 offset, Rect clip)> groups = new List<(Vector2, Rect)>();
		private static int fieldCounter;
		internal static int focusedField = -1;
		private static bool clickUsed, focusTaken;

		internal static Vector2 Offset { get { return groups.Count == 0 ? Vector2.zero : groups[groups.Count - 1].offset; } }
		private static Rect Clip { get { return groups.Count == 0 ? new Rect(0, 0, Screen.width, Screen.height) : groups[groups.Count - 1].clip; } }

		// Called by EngineHost before OnGUI (begin) and after it (end).
		internal static void BeginFrame(bool resetAll)
		{
			matrix = Matrix4x4.identity;
			enabled = true;
			color = backgroundColor = contentColor = Color.white;
			depth = 0;
			groups.Clear();
			fieldCounter = 0;
			clickUsed = focusTaken = false;
			if (resetAll)
			{
				skin_ = null;
				focusedField = -1;
			}
		}

		internal static void EndFrame()
		{
			if (Input.lastDown && !Input.down && !focusTaken)
			{
				focusedField = -1;
			}
		}

		internal static Rect ToScreen(Rect r)
		{
			Vector2 o = Offset;
			Vector3 a = matrix.MultiplyPoint3x4(new Vector3(r.x + o.x, r.y + o.y, 0f));
			Vector3 b = matrix.MultiplyPoint3x4(new Vector3(r.xMax + o.x, r.yMax + o.y, 0f));
			return Rect.MinMaxRect(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Max(a.x, b.x), Math.Max(a.y, b.y));
		}

		private static Rect Intersect(Rect a, Rect b)
		{
			return Rect.MinMaxRect(Math.Max(a.xMin, b.xMin), Math.Max(a.yMin, b.yMin), Math.Min(a.xMax, b.xMax), Math.Min(a.yMax, b.yMax));
		}

		// Records the control; returns its visible screen rect (empty when fully clipped, then not recorded).
		private static Rect Record(string kind, string text, Rect r, bool on, Color color = default(Color))
		{
			Rect visible = Intersect(ToScreen(r), Clip);
			if (visible.width > 0 && visible.height > 0)
			{
				EngineHost.Drawn.Add(new DrawnControl { kind = kind, text = text ?? string.Empty, rect = visible, enabled = enabled, on = on, color = color });
			}
			return visible;
		}

		// The first enabled control under the press takes the click; it is clicked when released over it too.
		private static bool Clicked(Rect visible)
		{
			if (!enabled || clickUsed || !(Input.lastDown && !Input.down) || visible.width <= 0 || visible.height <= 0)
			{
				return false;
			}
			if (!visible.Contains(EngineHost.pressPosition))
			{
				return false;
			}
			clickUsed = true;
			return visible.Contains(EngineHost.ScreenMouse);
		}

		public static void Label(Rect position, string text) { Record("label", text, position, false); }
		public static void Label(Rect position, string text, GUIStyle style) { Record("label", text, position, false, style.normal.textColor); }

		/// <summary>
		/// The style is ignored and no colour is recorded, where Unity draws the box with the
		/// style.
		/// </summary>
		public static void Box(Rect position, string text, GUIStyle style) { Record("box", text, position, false); }

		public static bool Button(Rect position, string text) { return Clicked(Record("button", text, position, false)); }
		/// <summary>
		/// The style is ignored, unlike Unity, which lays out and draws the button with it; a click
		/// is handled as in the unstyled overload.
		/// </summary>
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, text); }

		public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
		{
			Rect visible = Intersect(ToScreen(position), Clip);
			if (Clicked(visible))
			{
				value = !value;
				changed = true;
			}
			Record("toggle", text, position, value);
			return value;
		}

		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style)
		{
			int n = texts == null ? 0 : texts.Length;
			if (n == 0 || xCount <= 0)
			{
				return selected;
			}
			int rows = (n + xCount - 1) / xCount;
			float hs = style == null ? 0 : Math.Max(style.margin.left, style.margin.right);
			float vs = style == null ? 0 : Math.Max(style.margin.top, style.margin.bottom);
			float w = (position.width - hs * (xCount - 1)) / xCount;
			float h = (position.height - vs * (rows - 1)) / rows;
			int result = selected;
			for (int i = 0; i < n; i++)
			{
				Rect cell = new Rect(position.x + (i % xCount) * (w + hs), position.y + (i / xCount) * (h + vs), w, h);
				if (Clicked(Intersect(ToScreen(cell), Clip)))
				{
					result = i;
					changed = true;
				}
			}
			for (int i = 0; i < n; i++)
			{
				Rect cell = new Rect(position.x + (i % xCount) * (w + hs), position.y + (i / xCount) * (h + vs), w, h);
				Record("grid", texts[i], cell, i == result);
			}
			return result;
		}

		public static string TextField(Rect position, string text, GUIStyle style) { return DoTextField("textfield", position, text, -1); }
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return DoTextField("textfield", position, text, maxLength); }
		public static string TextArea(Rect position, string text, int maxLength, GUIStyle style) { return DoTextField("textarea", position, text, maxLength); }

		// A click gives the field focus; text typed through EngineHost.TypeText goes into the focused field.
		private static string DoTextField(string kind, Rect position, string text, int maxLength)
		{
			int id = fieldCounter++;
			text = text ?? string.Empty;
			if (Clicked(Intersect(ToScreen(position), Clip)))
			{
				focusedField = id;
				focusTaken = true;
			}
			if (focusedField == id && enabled && EngineHost.typed.Length > 0)
			{
				foreach (char ch in EngineHost.typed.ToString())
				{
					if (ch == '\b')
					{
						text = text.Length > 0 ? text.Substring(0, text.Length - 1) : text;
					}
					else if (ch != '\n' || kind == "textarea")
					{
						text += ch;
					}
				}
				EngineHost.typed.Clear();
				changed = true;
			}
			if (maxLength >= 0 && text.Length > maxLength)
			{
				text = text.Substring(0, maxLength);
			}
			Record(kind, text, position, focusedField == id);
			return text;
		}

		public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill); }

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			if (image != null)
			{
				Record("texture", image.name, position, false);
			}
		}

		public static void BeginGroup(Rect position) { BeginGroup(position, string.Empty, null); }
		public static void BeginGroup(Rect position, GUIStyle style) { BeginGroup(position, string.Empty, style); }

		public static void BeginGroup(Rect position, string text, GUIStyle style)
		{
			if (!string.IsNullOrEmpty(text))
			{
				Record("box", text, position, false);
			}
			Rect clip = Intersect(ToScreen(position), Clip);
			Vector2 o = Offset;
			groups.Add((new Vector2(o.x + position.x, o.y + position.y), clip));
		}

		public static void EndGroup()
		{
			if (groups.Count > 0)
			{
				groups.RemoveAt(groups.Count - 1);
			}
		}
	}

	public static class GUIUtility
	{
		// Screen pixels (top-left origin) -> the current group's coordinates under GUI.matrix.
		public static Vector2 ScreenToGUIPoint(Vector2 screenPoint)
		{
			Vector3 p = GUI.matrix.inverse.MultiplyPoint3x4(new Vector3(screenPoint.x, screenPoint.y, 0f));
			Vector2 o = GUI.Offset;
			return new Vector2(p.x - o.x, p.y - o.y);
		}
	}
}

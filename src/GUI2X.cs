using UnityEngine;

/// <summary>
/// Wrapper of Unity's GUI for the 2X art: callers give rects in the 320-high GUI space; when the
/// screen is at least 640 high the "@2x" art is used and every rect and offset is doubled, while
/// Game halves GUI.matrix to match.
/// </summary>
public static class GUI2X
{
	public static bool is2X
	{
		get
		{
			return Screen.height >= 640;
		}
	}

	/// <summary>
	/// The "@2x" texture when 2X is on and it exists, else the texture at path.
	/// </summary>
	public static Texture2D Load(string path)
	{
		Texture2D tex = null;
		if (is2X)
		{
			tex = Resources.Load(path + "@2x", typeof(Texture2D)) as Texture2D;
		}
		return tex != null ? tex : Resources.Load(path, typeof(Texture2D)) as Texture2D;
	}

	public static RectOffset GetRectOffset(RectOffset offset)
	{
		return is2X ? new RectOffset(offset.left * 2, offset.right * 2, offset.top * 2, offset.bottom * 2) : offset;
	}

	/// <summary>
	/// The rect in Unity's GUI space.
	/// </summary>
	public static Rect GetRect(Rect rect)
	{
		return is2X ? new Rect(rect.x * 2, rect.y * 2, rect.width * 2, rect.height * 2) : rect;
	}

	public static void Box(Rect rect, string text, GUIStyle style)
	{
		GUI.Box(GetRect(rect), text, style);
	}

	public static void BeginGroup(Rect rect)
	{
		GUI.BeginGroup(GetRect(rect));
	}

	public static void BeginGroup(Rect rect, GUIStyle style)
	{
		GUI.BeginGroup(GetRect(rect), style);
	}

	public static void EndGroup()
	{
		GUI.EndGroup();
	}

	public static void Label(Rect rect, string text, GUIStyle style)
	{
		GUI.Label(GetRect(rect), text, style);
	}

	public static void DrawTexture(Rect rect, Texture image)
	{
		GUI.DrawTexture(GetRect(rect), image);
	}

	public static void DrawTexture(Rect rect, Texture image, ScaleMode scaleMode)
	{
		GUI.DrawTexture(GetRect(rect), image, scaleMode);
	}

	public static string TextField(Rect rect, string text, GUIStyle style)
	{
		return GUI.TextField(GetRect(rect), text, style);
	}

	public static string TextField(Rect rect, string text, int maxLength, GUIStyle style)
	{
		return GUI.TextField(GetRect(rect), text, maxLength, style);
	}

	public static string TextArea(Rect rect, string text, int maxLength, GUIStyle style)
	{
		return GUI.TextArea(GetRect(rect), text, maxLength, style);
	}

	/// <summary>
	/// The height of content at width, in the 320-high GUI space.
	/// </summary>
	public static float CalcHeight2X(GUIStyle style, GUIContent content, float width)
	{
		return is2X ? style.CalcHeight(content, width * 2) / 2 : style.CalcHeight(content, width);
	}

	/// <summary>
	/// A screen point (top-left origin, as GUITouch.position) in the current group's coordinates.
	/// </summary>
	public static Vector2 ScreenToGUIPoint(Vector2 screenPoint)
	{
		Vector2 p = GUIUtility.ScreenToGUIPoint(screenPoint);
		return is2X ? p / 2 : p;
	}
}

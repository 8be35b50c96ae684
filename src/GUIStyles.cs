/*
 * Loads the shared fonts and builds the shared styles once, in the static constructor, before any
 * member is first used. Each font and texture first tries its "@2x" resource when 2X is on and
 * falls back to the plain path. Borders go through GUI2X.GetRectOffset, so they double along with
 * the art.
 */
using UnityEngine;

/// <summary>
/// The fonts and styles the windows share, built once from the resources (the "@2x" art and
/// fonts when 2X is on).
/// </summary>
public static class GUIStyles
{
	public static Font smallFont;
	public static Font midFont;
	public static Font largeFont;

	/// <summary>
	/// Text colour of buttons and plain captions.
	/// </summary>
	public static Color ColorNormal = new Color(240f / 256, 220f / 256, 170f / 256);

	public static GUIStyle textFieldWhite;
	public static GUIStyle button;
	public static GUIStyle button2;
	public static GUIStyle bannerStyle;
	public static GUIStyle frameStyle;
	public static GUIStyle lineStyle;
	public static GUIStyle blankStyle;

	static GUIStyles()
	{
		// Fonts must load before the styles: textFieldWhite and ButtonStyle read midFont, which
		// would still be null if these lines moved down.
		smallFont = LoadFont("font/small");
		midFont = LoadFont("font/mid");
		largeFont = LoadFont("font/large");

		textFieldWhite = new GUIStyle();
		textFieldWhite.font = midFont;
		textFieldWhite.normal.textColor = Color.white;
		textFieldWhite.wordWrap = true;

		button = ButtonStyle("gui/button/btn");
		button2 = ButtonStyle("gui/button/btn2");

		bannerStyle = BoxStyle("gui/window/banner", new RectOffset(8, 8, 8, 8));
		frameStyle = BoxStyle("gui/window/frame", new RectOffset(8, 8, 8, 8));
		lineStyle = BoxStyle("gui/window/line", new RectOffset(4, 4, 0, 0));
		blankStyle = BoxStyle("gui/window/blank", new RectOffset(4, 4, 4, 4));
	}

	static Font LoadFont(string path)
	{
		Font font = null;
		if (GUI2X.is2X)
		{
			font = Resources.Load(path + "@2x", typeof(Font)) as Font;
		}
		return font != null ? font : Resources.Load(path, typeof(Font)) as Font;
	}

	// path for normal, path + "_down" for pressed and on.
	static GUIStyle ButtonStyle(string path)
	{
		GUIStyle style = BoxStyle(path, new RectOffset(6, 6, 6, 6));
		style.active.background = GUI2X.Load(path + "_down");
		// A toggled-on button shares the pressed texture, with white text.
		style.onNormal.background = style.active.background;
		style.normal.textColor = ColorNormal;
		style.active.textColor = ColorNormal;
		style.onNormal.textColor = Color.white;
		style.alignment = TextAnchor.MiddleCenter;
		style.font = midFont;
		return style;
	}

	static GUIStyle BoxStyle(string path, RectOffset border)
	{
		GUIStyle style = new GUIStyle();
		style.normal.background = GUI2X.Load(path);
		// At 2X a border of 8 becomes 16, matching the doubled "@2x" art.
		style.border = GUI2X.GetRectOffset(border);
		return style;
	}
}

using UnityEngine;

namespace MyGUI
{
	/// <summary>
	/// A label whose text has the colour of a hero's or an item's quality.
	/// </summary>
	public static class QualityLabel
	{
		/// <summary>
		/// Quality 0 to 5: grey, white, green, blue, purple, orange.
		/// </summary>
		static readonly Color[] colors = new Color[]
		{
			Color.gray,
			Color.white,
			Color.green,
			new Color(0.3f, 0.6f, 1f),
			new Color(0.7f, 0.4f, 1f),
			new Color(1f, 0.6f, 0.1f),
		};

		public static Color GetColor(int quality)
		{
			return colors[Mathf.Clamp(quality, 0, colors.Length - 1)];
		}

		public static void OnGUI(Rect rect, string text, int quality, GUIStyle style)
		{
			Color old = style.normal.textColor;
			style.normal.textColor = GetColor(quality);
			GUI2X.Label(rect, text, style);
			style.normal.textColor = old;
		}
	}
}

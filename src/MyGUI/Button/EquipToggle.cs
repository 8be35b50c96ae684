using UnityEngine;

namespace MyGUI.Button
{
	/// <summary>
	/// An item cell: the icon in its quality frame and the count, highlighted when selected.
	/// </summary>
	public class EquipToggle
	{
		GUIStyle style;
		GUIStyle countStyle;
		EquipIcon icon = new EquipIcon();

		public EquipToggle()
		{
			style = new GUIStyle();
			style.onNormal.background = GUI2X.Load("gui/window/frame_selected");
			style.border = GUI2X.GetRectOffset(new RectOffset(4, 4, 4, 4));

			countStyle = new GUIStyle(GUIStyles.textFieldWhite);
			countStyle.alignment = TextAnchor.LowerRight;
			countStyle.wordWrap = false;
		}

		/// <summary>
		/// True when the cell was clicked.
		/// </summary>
		public bool OnGUI(Rect rect, int resID, int quality, int count, bool selected)
		{
			bool clicked = SoundToggle.OnGUI(rect, selected, string.Empty, style) != selected;
			icon.OnGUI(new Rect(rect.x + 4, rect.y + 4, rect.width - 8, rect.height - 8), resID, quality);
			if (count > 1)
			{
				GUI2X.Label(new Rect(rect.x, rect.y, rect.width - 4, rect.height - 2), count.ToString(), countStyle);
			}
			return clicked;
		}
	}
}

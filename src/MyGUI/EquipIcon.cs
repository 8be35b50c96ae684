using UnityEngine;

namespace MyGUI
{
	/// <summary>
	/// An equipment's (or item's) icon, framed in the colour of its quality.
	/// </summary>
	public class EquipIcon
	{
		Texture2D frame = GUI2X.Load("gui/quality/frame");

		public void OnGUI(Rect rect, int resID, int quality)
		{
			GUI2X.DrawTexture(rect, GUI2X.Load("icon/equip/" + resID));
			Color old = GUI.color;
			GUI.color = QualityLabel.GetColor(quality);
			GUI2X.DrawTexture(rect, frame);
			GUI.color = old;
		}
	}
}

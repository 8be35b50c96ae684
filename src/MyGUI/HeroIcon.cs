using UnityEngine;

namespace MyGUI
{
	/// <summary>
	/// A hero's head image, framed in the colour of its quality.
	/// </summary>
	public class HeroIcon
	{
		Texture2D frame = GUI2X.Load("gui/quality/frame");

		public void OnGUI(Rect rect, int head, int quality)
		{
			OnGUI(rect, head);
			Color old = GUI.color;
			GUI.color = QualityLabel.GetColor(quality);
			GUI2X.DrawTexture(rect, frame);
			GUI.color = old;
		}

		public void OnGUI(Rect rect, int head)
		{
			GUI2X.DrawTexture(rect, GUI2X.Load("icon/hero/" + head));
		}
	}
}

using UnityEngine;

namespace MyGUI
{
	/// <summary>
	/// A GUI selection grid (rect in the 320-high GUI space, as GUI2X) that plays the click sound
	/// when the selection changes; returns the selected index.
	/// </summary>
	public static class SoundGrid
	{
		public static int OnGUI(Rect rect, int selected, string[] texts, int xCount, GUIStyle style)
		{
			int result = GUI.SelectionGrid(GUI2X.GetRect(rect), selected, texts, xCount, style);
			if (result != selected)
			{
				Game.sfxSource.PlayOneShot(Sound.click);
			}
			return result;
		}
	}
}

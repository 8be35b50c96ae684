using UnityEngine;

namespace MyGUI
{
	/// <summary>
	/// A GUI button (rect in the 320-high GUI space, as GUI2X) that plays the click sound when
	/// clicked.
	/// </summary>
	public static class SoundButton
	{
		public static bool OnGUI(Rect rect, string text, GUIStyle style)
		{
			if (GUI.Button(GUI2X.GetRect(rect), text, style))
			{
				Game.sfxSource.PlayOneShot(Sound.click);
				return true;
			}
			return false;
		}
	}
}

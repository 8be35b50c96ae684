using UnityEngine;

namespace MyGUI
{
	/// <summary>
	/// A GUI toggle (rect in the 320-high GUI space, as GUI2X) that plays the click sound when
	/// it changes; returns the new state.
	/// </summary>
	public static class SoundToggle
	{
		public static bool OnGUI(Rect rect, bool value, string text, GUIStyle style)
		{
			bool result = GUI.Toggle(GUI2X.GetRect(rect), value, text, style);
			if (result != value)
			{
				Game.sfxSource.PlayOneShot(Sound.click);
			}
			return result;
		}
	}
}

using UnityEngine;

namespace MyGUI
{
	/// <summary>
	/// The settings SaveData holds, each saved as soon as it changes. The login screen's form leaves
	/// out the city's building-level display.
	/// </summary>
	public class OptionUI : WindowUIEx
	{
		private bool login;

		public OptionUI(bool login)
		{
			this.login = login;
			// One 30 high row per setting above the 38 high button row.
			int h = 36 + (login ? 3 : 4) * 30 + 42;
			Init(new Rect((Game.screenWidth - 220) >> 1, (Game.screenHeight - h) >> 1, 220, h), "Option");
		}

		protected override void OnWindow(bool enabled)
		{
			base.OnWindow(enabled);
			SaveData save = SaveData.saveData;
			Rect r = new Rect(0, 0, client.width, 26);
			GUI.enabled = enabled;
			bool value = SoundToggle.OnGUI(r, save.Bgm, "Music: " + OnOff(save.Bgm), GUIStyles.button);
			if (value != save.Bgm)
			{
				save.Bgm = value;
			}
			r.y += 30;
			value = SoundToggle.OnGUI(r, save.Sfx, "Sound Effects: " + OnOff(save.Sfx), GUIStyles.button);
			if (value != save.Sfx)
			{
				save.Sfx = value;
			}
			r.y += 30;
			value = SoundToggle.OnGUI(r, save.Notification != 0, "Notification: " + OnOff(save.Notification != 0), GUIStyles.button);
			if (value != (save.Notification != 0))
			{
				save.Notification = value ? 1 : 0;
			}
			if (!login)
			{
				r.y += 30;
				value = SoundToggle.OnGUI(r, save.ShowBuildingLv, "Building Level: " + OnOff(save.ShowBuildingLv), GUIStyles.button);
				if (value != save.ShowBuildingLv)
				{
					save.ShowBuildingLv = value;
				}
			}
			GUI.enabled = true;

			if (OnGUI_Bottom(new string[] { "Close" }, new bool[] { enabled }) != null)
			{
				Close();
			}
		}

		private static string OnOff(bool on)
		{
			return on ? "On" : "Off";
		}
	}
}

using System;
using UnityEngine;

namespace MyGUI
{
	/// <summary>
	/// Lists the servers the login scene saved in PlayerPrefs "serverList" ("name,url|name,url"), with
	/// the last used one preselected. OK makes the chosen server the game server and reports true;
	/// Close reports false.
	/// </summary>
	public class SelectServerUI : WindowUIEx
	{
		public delegate void Callback(bool ok);

		private const string BTN_CLOSE = "Close";
		private const string BTN_OK = "OK";
		private string[] btns = { BTN_CLOSE, BTN_OK };

		private Callback callback;
		private string[] names;
		private string[] urls;
		private int selected = -1;
		private bool ok;

		public SelectServerUI(Callback callback)
		{
			this.callback = callback;
			string[] items = PlayerPrefs.GetString("serverList", string.Empty).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
			names = new string[items.Length];
			urls = new string[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				string[] item = items[i].Split(',');
				names[i] = item[0];
				urls[i] = item[1];
				if (names[i] == SaveData.saveData.LastServer)
				{
					selected = i;
				}
			}
			// One 30 high row per server above the 38 high button row.
			int h = 36 + Math.Max(names.Length, 1) * 30 + 42;
			Init(new Rect((Game.screenWidth - 240) >> 1, (Game.screenHeight - h) >> 1, 240, h), "Select Server");
		}

		protected override void OnWindow(bool enabled)
		{
			base.OnWindow(enabled);
			GUI.enabled = enabled;
			selected = SoundGrid.OnGUI(new Rect(0, 0, client.width, names.Length * 30 - 4), selected, names, 1, GUIStyles.button);
			GUI.enabled = true;

			switch (OnGUI_Bottom(btns, new bool[] { enabled, enabled && selected >= 0 }))
			{
				case BTN_OK:
					Data.GameData.gameData.gameServer = urls[selected];
					SaveData.saveData.LastServer = names[selected];
					ok = true;
					Close();
					break;
				case BTN_CLOSE:
					Close();
					break;
			}
		}

		/// <summary>
		/// Reports once the window has closed, so the login scene goes on without it.
		/// </summary>
		protected override void OnClosed()
		{
			callback(ok);
		}
	}
}

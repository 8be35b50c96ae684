/*
 * Shows a 300 by 180 window with a word-wrapped text area pre-filled with the message and the
 * Logout, Share and Close buttons of the base bottom bar. Share publishes the current text with
 * TwitterManager.publishStream, Logout signs out of Twitter, and every path that acts closes the
 * window before calling back.
 */
using UnityEngine;
using Core;
using Data;

namespace MyGUI
{
	/// <summary>
	/// Twitter twin of FBPostUI: same layout, same 140-character cap, and the callback is true only
	/// when a tweet is sent.
	/// </summary>
	public class TTPostUI : WindowUIEx
	{
		private const string BTN_LOGOUT = "Logout";
		private const string BTN_SHARE = "Share";
		private const string BTN_CLOSE = "Close";
		/// <summary>
		/// OnGUI_Bottom returns the clicked label, which the switch compares with the BTN_
		/// constants, so these strings must stay identical.
		/// </summary>
		private string[] btns = new string[] { "Logout", "Share", "Close" };
		private string text = string.Empty;
		private GUIStyle textfieldStyle;
		private Callback callback;

		public TTPostUI(string msg, Callback callback)
			: base(new Rect((Game.screenWidth - 300) / 2, (Game.screenHeight - 180) / 2, 300, 180), "Share to Twitter")
		{
			this.text = msg;
			this.callback = callback;

			textfieldStyle = new GUIStyle();
			textfieldStyle.font = GUIStyles.midFont;
			textfieldStyle.normal.background = (Texture2D)Resources.Load("gui/textfield/bg");
			textfieldStyle.normal.textColor = Color.white;
			textfieldStyle.alignment = TextAnchor.UpperLeft; 
			textfieldStyle.border = new RectOffset(3, 3, 3, 3);
			textfieldStyle.padding = new RectOffset(4, 4, 0, 0);
			textfieldStyle.wordWrap = true;
		}

		protected override void OnWindow(bool enabled)
		{
			base.OnWindow(enabled);

			GUI.enabled = enabled;

			// The text area fills the client area above the bottom button bar.
			Rect rect = new Rect(0, 0, client.width, client.height - bottomHeight);
			// Limits the tweet to 140 characters.
			text = GUI2X.TextArea(rect, text, 140, textfieldStyle);

			rect.y = 40;
			rect.height = 20;
			rect.width = 80;

			switch (OnGUI_Bottom(btns, new bool[] { enabled, enabled, enabled }))
			{
				case BTN_LOGOUT:
					Data.AccountData.twitter.Logout();
					// The window is closed before the callback runs, so the caller can open
					// another popup from it.
					Close();
					if (callback != null)
					{
						callback(false);
					}
					break;
				case BTN_SHARE:
					// Share with empty text does nothing; the window stays open.
					if (!string.IsNullOrEmpty(text))
					{
						TwitterManager.publishStream(text);
						Close();
						if (callback != null)
						{
							callback(true);
						}
					}
					break;
				case BTN_CLOSE:
					Close();
					if (callback != null)
					{
						callback(false);
					}
					break;
			}
		}

		#region callback

		#region delegate

		public delegate void Callback(bool success);

		#endregion

		#endregion
	}
}

/*
 * Shows a 300×180 window, centred on the screen, in which the user edits a message and then logs
 * out, posts it or closes. Every exit closes the window and reports to the optional callback: true
 * only after a post, false after logout or close. Pressing Share with an empty message does
 * nothing, and the window stays open.
 */
using UnityEngine;

namespace MyGUI
{
	public class FBPostUI : WindowUIEx
	{
		private const string BTN_LOGOUT = "Logout";
		private const string BTN_SHARE = "Share";
		private const string BTN_CLOSE = "Close";
		/// <summary>
		/// The switch in OnWindow compares OnGUI_Bottom's result with the constants above, so each
		/// label here must stay equal to its constant.
		/// </summary>
		private string[] btns = new string[] { "Logout", "Share", "Close" };
		private string text = string.Empty;
		private GUIStyle textfieldStyle;
		private Callback callback;

		/// <summary>
		/// Centring example: with a 960×640 screen the window's corner is at ((960-300)/2,
		/// (640-180)/2) = (330, 230).
		/// </summary>
		public FBPostUI(string msg, Callback callback)
			: base(new Rect((Game.screenWidth - 300) / 2, (Game.screenHeight - 180) / 2, 300, 180), "Share to Facebook")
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

			Rect rect = new Rect(0, 0, client.width, client.height - bottomHeight);
			// The edited text is stored back into the field on every GUI pass, so typing persists
			// between frames and Share posts the latest text.
			text = GUI2X.TextArea(rect, text, 140, textfieldStyle);

			rect.y = 40;
			rect.height = 20;
			rect.width = 80;

			// The same enabled flag is passed for all three buttons, so they are all active or all
			// inactive together.
			switch (OnGUI_Bottom(btns, new bool[] { enabled, enabled, enabled }))
			{
				case BTN_LOGOUT:
					// After logging out the window reports false, so the caller treats it like a
					// cancelled share.
					Data.AccountData.facebook.Logout();
					Close();
					if (callback != null)
					{
						callback(false);
					}
					break;
				case BTN_SHARE:
					if (!string.IsNullOrEmpty(text))
					{
						FacebookManager.postMessageWithLink(text, "http://itunes.apple.com/us/app/world-of-star/id439608299?ls=1&mt=8", "http://a1644.phobos.apple.com/us/r30/Purple/ec/16/ee/mzl.ktyhstdh.png", "World of Star", " ", " ");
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

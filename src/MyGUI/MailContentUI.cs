/*
 * Shows one mail in a 300×240 window centred on the screen: a subject row, the body, and a row of
 * buttons that depends on the mail. A guild mail whose Content is "GuildAdd" and whose Opr is 0
 * gets Agree, Refuse and Close. Any other guild mail, and every system mail, gets only Close. All
 * other mails get Reply and Close. Agree and Refuse send Mail_Opr with 1 or 2 and set Opr to -1.
 * Reply closes the window and then calls the callback with true.
 */
using UnityEngine;
using Data;
using Data.Classes;
using Core;

namespace MyGUI
{
	public class MailContentUI : WindowUIEx
	{
		public delegate void Callback (bool reply);

		private const string BTN_REPLY = "Reply";
		private const string BTN_CLOSE = "Close";
		private const string BTN_AGREE = "Agree";
		private const string BTN_REFUSE = "Refuse";
		
		MailData mail;
		string serialNo;
		GUIStyle textfieldStyle;
		GUIStyle textAreaStyle;
		Callback callback;
		
		private string[] btns = new string[] { BTN_REPLY, BTN_CLOSE };
		private string[] btns2 = new string[] { BTN_CLOSE };
		private string[] btns3 = new string[] { BTN_AGREE, BTN_REFUSE, BTN_CLOSE };
		
		public MailContentUI (MailData mail, Callback callback)
			: base ((new Rect ((Game.screenWidth - 300) / 2, (Game.screenHeight - 240) / 2, 300, 240)), mail.Sender)
		{
			this.mail = mail;
			this.callback = callback;
			
			textfieldStyle = new GUIStyle ();
			textfieldStyle.font = GUIStyles.midFont;
			textfieldStyle.normal.background = (Texture2D)Resources.Load ("gui/textfield/bg");
			textfieldStyle.normal.textColor = Color.white;
			textfieldStyle.alignment = TextAnchor.MiddleLeft;
			textfieldStyle.border = new RectOffset (3, 3, 3, 3);
			textfieldStyle.padding = new RectOffset (4, 4, 0, 0);
			
			textAreaStyle = new GUIStyle (textfieldStyle);
			textAreaStyle.alignment = TextAnchor.UpperLeft;
			textAreaStyle.padding = new RectOffset (4, 4, 4, 4);
			textAreaStyle.wordWrap = true;
		}
		
		protected override void OnWindow (bool enabled)
		{
			base.OnWindow (enabled);
			
			// The "Subject:" caption is 50 pixels wide, and the title fills the rest of the row
			// after a 4-pixel gap.
			Rect r1 = new Rect (0, 0, 50, 20);
			GUI2X.Label (r1, "Subject:", textStyleL);
			Rect r2 = r1;
			r2.x = r1.xMax + 4;
			r2.width = client.width - r2.x;
			GUI2X.Label (r2, mail.Title, textfieldStyle);
			r1.width = client.width;
			r1.y = r1.yMax + 4;
			// bottomHeight leaves room for the bottom buttons under the body: 24 for the buttons, 12
			// and 2 for spacing.
			r1.height = client.height - r1.y - bottomHeight; // 24 + 12 + 2
			GUI2X.Label (r1, mail.Body, textAreaStyle);
			
			// Reply and Close are the default for every mail type the switch does not handle.
			string[] b = btns;
			
			switch (mail.Type)
			{
			case MailData.MailType.Guild:
				if (mail.Content == "GuildAdd" && mail.Opr == 0)
				{
					b = btns3;
				} else
				{
					b = btns2;
				}
				break;
			
			case MailData.MailType.SYS:
				b = btns2;
				break;
			}
			
			// OnGUI_Bottom returns the label of the clicked button, which is matched against the
			// same constants used to build the arrays.
			switch (OnGUI_Bottom (b, new bool[]{ enabled, enabled, enabled }))
			{
			
			case BTN_AGREE:
				Close ();
				// Setting Opr to -1 means that, if the mail is opened again, it no longer matches
				// the invitation case and shows only Close.
				mail.Opr = -1;
				GameData.gameData.SendCmd (GameCmd.Mail_Opr, true, mail.ID, 1); // 同意
				break;
			
			case BTN_REFUSE:
				Close ();
				mail.Opr = -1;
				GameData.gameData.SendCmd (GameCmd.Mail_Opr, true, mail.ID, 2); // 拒绝
				break;
			
			case BTN_REPLY:
				// The window closes before the callback runs, so the callback can open a reply
				// window of its own.
				Close ();
				if (callback != null)
					callback (true);
				break;
			
			case BTN_CLOSE:
				Close ();
				break;
			}
		}
	}
}

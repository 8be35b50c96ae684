/*
 * Draws a Cancel button, a Rate button, a scrolling hint text and the point value as digit images
 * inside a centred 408 by 220 window. Rate opens the store review page and sends My_GameComment;
 * On_My_GameComment picks out that command's reply, shows the points the reply grants when the
 * code is "0", and then closes the window. The constructor fixes point and builds hintStr before
 * Init, so the hint text and the drawn digits come from the same value.
 */
using System;
using UnityEngine;
using Data;
using Data.Enums;
using Data.Classes;
using Core;
using Core.Timers;

namespace MyGUI.Share
{
	/// <summary>
	/// Asks the player to rate the app for points. The shown value of 100 is fixed here; the amount
	/// actually granted comes from the server reply.
	/// </summary>
	public class RateUI : WindowUI
	{
		private ScrollLabel descLabel;

		private Texture2D[] numImg;
		private Texture2D addImg;
		private GUIStyle textStyleL;

		private GUIStyle btnStyle;
		private GUIStyle btnStyle2;

		private GUIStyle bg;
		private GUIStyle shadow;

		/// <summary>
		/// Built once in the constructor with {Point} replaced, so a later change to point would
		/// not change this text.
		/// </summary>
		private string hintStr;

		private int point;

		public RateUI()
			: base()
		{
			Rect rect = new Rect();
			point = 100;
			hintStr = "Rate Waruniverse on iTunes and get {Point} C in game!".Replace("{Point}", point.ToString());
			rect.width = 408;
			rect.height = 220;
			// Centres the window, for example a 1024-pixel screen gives x = (1024 - 408) / 2 =
			// 308.
			rect.x = Mathf.FloorToInt((Game.screenWidth - rect.width) / 2f);
			rect.y = Mathf.FloorToInt((Game.screenHeight - rect.height) / 2f);

			Init(rect, string.Empty);
		}

		/// <summary>
		/// bg and shadow are created before base.Init, and OnGUI passes them to the base drawing on
		/// every frame.
		/// </summary>
		protected override void Init(Rect rect, string title)
		{
			bg = new GUIStyle();
			bg.normal.background = GUI2X.Load("gui/userEvent/bg");
			shadow = new GUIStyle();

			base.Init(rect, title);

			descLabel = new ScrollLabel();

			addImg = GUI2X.Load("gui/userEvent/add");
			// The array index equals the digit, so numImg[d] draws digit d; the order 0 to 9 must
			// stay.
			numImg = new Texture2D[] {
				GUI2X.Load("gui/userEvent/0"),
				GUI2X.Load("gui/userEvent/1"),
				GUI2X.Load("gui/userEvent/2"),
				GUI2X.Load("gui/userEvent/3"),
				GUI2X.Load("gui/userEvent/4"),
				GUI2X.Load("gui/userEvent/5"),
				GUI2X.Load("gui/userEvent/6"),
				GUI2X.Load("gui/userEvent/7"),
				GUI2X.Load("gui/userEvent/8"),
				GUI2X.Load("gui/userEvent/9"),
			};

			textStyleL = new GUIStyle(GUIStyles.textFieldWhite);
			textStyleL.alignment = TextAnchor.MiddleLeft;
			textStyleL.clipping = TextClipping.Overflow;

			btnStyle = new GUIStyle();
			btnStyle.normal.background = GUI2X.Load("gui/userEvent/btn");
			btnStyle.normal.textColor = GUIStyles.ColorNormal;
			btnStyle.active.background = GUI2X.Load("gui/userEvent/btnDown");
			btnStyle.active.textColor = GUIStyles.ColorNormal;
			btnStyle.onNormal.background = btnStyle.active.background;
			btnStyle.onNormal.textColor = Color.white;
			btnStyle.alignment = TextAnchor.MiddleCenter;
			btnStyle.border = new RectOffset(5, 9, 5, 9);
			btnStyle.font = GUIStyles.midFont;
			btnStyle.margin = GUI2X.GetRectOffset(new RectOffset(4, 4, 4, 4));
			btnStyle.wordWrap = true;

			btnStyle2 = new GUIStyle();
			btnStyle2.normal.background = GUI2X.Load("gui/userEvent/btn2");
			btnStyle2.normal.textColor = GUIStyles.ColorNormal;
			btnStyle2.active.background = GUI2X.Load("gui/userEvent/btnDown2");
			btnStyle2.active.textColor = GUIStyles.ColorNormal;
			btnStyle2.onNormal.background = btnStyle2.active.background;
			btnStyle2.onNormal.textColor = Color.white;
			btnStyle2.alignment = TextAnchor.MiddleCenter;
			btnStyle2.border = new RectOffset(5, 9, 5, 9);
			btnStyle2.font = GUIStyles.midFont;
			btnStyle2.margin = GUI2X.GetRectOffset(new RectOffset(4, 4, 4, 4));
			btnStyle2.wordWrap = true;
		}

		public override bool OnGUI(bool enabled)
		{
			return base.OnGUI(enabled, bg, shadow);
		}

		protected override void OnWindow(bool enabled)
		{
			GUI.enabled = enabled;
			// Anchored to the bottom right of the client area: 135 pixels from the right edge and
			// 62 pixels from the bottom.
			Rect btnRect = new Rect(client.width - 135, client.height - 38 - 24, 112, 32);
			if (SoundButton.OnGUI(btnRect, "Cancel", btnStyle2) && enabled)
			{
				Close();
			}

			btnRect.x = btnRect.x - btnRect.width - 4;
			// Every click opens the store page and sends another My_GameComment; the handler is
			// subscribed once, and the first reply closes the window.
			if (SoundButton.OnGUI(btnRect, "Rate", btnStyle))
			{
				NativeManager.openUrl("itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=439608299");
				GameData.gameData.OnSendCmdReturn -= On_My_GameComment;
				GameData.gameData.OnSendCmdReturn += new GameEventHandler(On_My_GameComment);
				GameData.gameData.SendCmd(GameCmd.My_GameComment);
			}

			// Turns GUI back on for the label, which still gets the real enabled flag as its last
			// argument.
			GUI.enabled = true;
			Rect descRect = new Rect(20, 32, 245, 80);
			descLabel.OnGUI(descRect, hintStr, new RectOffset(8, 8, 8, 8), null, textStyleL, enabled);

			Rect numRect = new Rect(325, 30, 38, 48);
			string pointStr = point.ToString();
			// Same digit centring as the share dialog: 33 pixels per digit around x = 325.
			numRect.x -= pointStr.Length / 2.0f * (numRect.width - 5);
			// For point 100 the digits start at 275.5, 308.5 and 341.5, and the plus sign sits at
			// 261.5, 15 pixels lower than the digits.
			Rect addRect = new Rect(numRect.x - 14, numRect.y + 15, 18, 18);
			GUI2X.DrawTexture(addRect, addImg);
			foreach (char c in pointStr)
			{
				// Each character of point.ToString() is parsed back to an int to pick its image,
				// so only non-negative points draw.
				GUI2X.DrawTexture(numRect, numImg[int.Parse(c.ToString())]);
				numRect.x += numRect.width - 5;
			}

		}

		private void On_My_GameComment(GameEventArgs args)
		{
			if (args.cmd == GameCmd.My_GameComment)
			{
				// Replies to other commands return above without touching the subscription.
				GameData.gameData.OnSendCmdReturn -= On_My_GameComment;
				if (args.code == "0")
				{
					// The granted amount is read from UserComment/Point in the reply, not from the
					// point field.
					int p = (args.data.Element("UserComment").Element("Point")).Int32Value();
					MessageBox.Show("You have gained " + p + " C in game!", null, null, "OK");
				}
				// Closes once any My_GameComment reply arrives, whether it failed or succeeded.
				Close();
			}
		}
	}
}

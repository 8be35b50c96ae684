/*
 * A popup that offers to share either a server event (first constructor) or the game itself as a
 * daily share (second constructor) on Facebook and Twitter. It shows a hint and the reward drawn
 * as digit images. A share button logs in first if needed, then opens the matching post window.
 * When that window reports success, the server is told through My_EventShare when ID is above 0,
 * or My_DailyShare otherwise. Each reply handler checks the command and its stored serial number,
 * unsubscribes, hides its button on code "0" and reports the points gained.
 */
using System;
using UnityEngine;
using Data;
using Data.Enums;
using Data.Classes;
using Core;
using Core.Timers;

namespace MyGUI
{
	public class ShareUI : WindowUI
	{
		private int ID = 0;
		private int eventID = 0;
		private ScrollLabel descLabel;
		private UIResult.Callback callback;

		private Texture2D facebookIcon;
		private Texture2D twitterIcon;

		private Texture2D[] numImg;
		private Texture2D addImg;
		private GUIStyle textStyleL;

		private GUIStyle btnStyle;
		private GUIStyle btnStyle2;

		private GUIStyle bg;
		private GUIStyle shadow;

		private bool showF = false;
		private bool showT = false;
		private bool saveFlag = false;
		private string hintStr;
		private string shareStr;
		private int point;
		private string facebookNo;
		private string twitterNo;

		public ShareUI(int ID, int eventID, bool showF, bool showT, UIResult.Callback callback)
			: base()
		{
			this.callback = callback;
			this.ID = ID;
			this.eventID = eventID;
			this.showF = showF;
			this.showT = showT;
			// Event windows record the server date they were shown on now, and the platform later,
			// in SaveData.
			saveFlag = true;

			Rect rect = new Rect();
			UserEventResData data = GameData.gameData.envData.EnvUserEvent[eventID];
			rect.width = 408;
			rect.height = 220;
			rect.x = Mathf.FloorToInt((Game.screenWidth - rect.width) / 2);
			rect.y = Mathf.FloorToInt((Game.screenHeight - rect.height) / 2);
			if (saveFlag)
				SaveData.saveData.AddEvent(ID, eventID, GameData.gameData.ServerTime.ToShortDateString(), null);

			// Event 1000 gets a congratulation line before the hint for races 1 to 3. For any
			// other race value, hintStr is left unset.
			if (eventID == 1000)
			{
				switch (GameData.gameData.userData.Race)
				{
					case 1:
						hintStr = "Congratulation, you've complate all recruit quest.\n" + data.Hint.Replace("{Point}", data.Point.ToString());
						break;
					case 2:
						hintStr = "Congratulation, you've complate all recruit quest.\n" + data.Hint.Replace("{Point}", data.Point.ToString());
						break;
					case 3:
						hintStr = "Congratulation, you've complate all recruit quest.\n" + data.Hint.Replace("{Point}", data.Point.ToString());
						break;
				}
			}
			else
			{
				// "{Point}" is replaced by the reward, so "Get {Point} C" with Point 50 becomes
				// "Get 50 C".
				hintStr = data.Hint.Replace("{Point}", data.Point.ToString());
			}

			point = data.Point;
			shareStr = data.Share;

			Init(rect, string.Empty);
		}

		/// <summary>
		/// ID stays 0 here, which makes the share callbacks send My_DailyShare instead of
		/// My_EventShare.
		/// </summary>
		public ShareUI(UIResult.Callback callback)
			: base()
		{
			this.callback = callback;
			Rect rect = new Rect();
			ID = 0;
			eventID = 0;

			showF = true;
			showT = true;
			saveFlag = false;

			point = GameData.gameData.envData.Params.DailySharePoint;
			shareStr = "I'm playing Waruniverser, It's a fun game, try it please, lte's play it together!";
			hintStr = "Share this game on Facebook or Twitter, and get free {Point} C in game!".Replace("{Point}", GameData.gameData.envData.Params.DailySharePoint.ToString());

			rect.width = 408;
			rect.height = 220;
			rect.x = Mathf.FloorToInt((Game.screenWidth - rect.width) / 2);
			rect.y = Mathf.FloorToInt((Game.screenHeight - rect.height) / 2);
			Init(rect, string.Empty);
		}

		protected override void Init(Rect rect, string title)
		{
			bg = new GUIStyle();
			bg.normal.background = GUI2X.Load("gui/userEvent/bg");
			shadow = new GUIStyle();

			base.Init(rect, title);

			descLabel = new ScrollLabel();

			facebookIcon = (Texture2D)Resources.Load("icon/facebook", typeof(Texture2D));
			twitterIcon = (Texture2D)Resources.Load("icon/twitter", typeof(Texture2D));
			addImg = GUI2X.Load("gui/userEvent/add");
			// The array index equals the digit, so OnWindow can look up a digit image by its
			// value.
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
			btnStyle.normal.background = (Texture2D)Resources.Load("gui/userEvent/btn", typeof(Texture2D));
			btnStyle.normal.textColor = GUIStyles.ColorNormal;
			btnStyle.active.background = (Texture2D)Resources.Load("gui/userEvent/btnDown", typeof(Texture2D));
			btnStyle.active.textColor = GUIStyles.ColorNormal;
			btnStyle.alignment = TextAnchor.MiddleCenter;
			btnStyle.border = new RectOffset(3, 3, 3, 5);
			btnStyle.font = GUIStyles.midFont;

			btnStyle2 = new GUIStyle(GUIStyles.button2);
			btnStyle2.normal.background = (Texture2D)Resources.Load("gui/userEvent/btn2", typeof(Texture2D));
			btnStyle2.active.background = (Texture2D)Resources.Load("gui/userEvent/btnDown2", typeof(Texture2D));
			btnStyle2.alignment = TextAnchor.MiddleCenter;
			btnStyle2.border = new RectOffset(3, 3, 3, 5);
			btnStyle2.font = GUIStyles.midFont;
		}

		public override bool OnGUI(bool enabled)
		{
			return OnGUI(enabled, bg, shadow);
		}

		protected override void OnWindow(bool enabled)
		{
			GUI.enabled = enabled;
			// Buttons are laid out right to left, each one button width plus 4 further left. With
			// client.width 408, Cancel is at x 273, Twitter at 157 and Facebook at 41. If Twitter
			// is hidden, Facebook takes Twitter's slot.
			Rect btnRect = new Rect(client.width - 135, client.height - 38 - 24, 112, 32);
			// The button is drawn in every state, but closing happens only when enabled.
			if (SoundButton.OnGUI(btnRect, "Cancel", btnStyle2) && enabled)
			{
				Close();
				if (callback != null)
					callback(new UIResult(UIResult.CMD.Close, eventID));
			}

			if (showT)
			{
				btnRect.x = btnRect.x - btnRect.width - 4;
				if (SoundButton.OnGUI(btnRect, "  Twitter", btnStyle))
				{
					if (AccountData.twitter.Logined)
					{
						WindowUI postUI = new TTPostUI(shareStr, new TTPostUI.Callback(TwitterkCallback));
						postUI.AddToPopup();
					}
					else
					{
						// When not logged in, the post window opens only if the login callback
						// finds the login succeeded.
						AccountData.twitter.Login(() =>
						{
							if (AccountData.twitter.Logined)
							{
								WindowUI postUI = new TTPostUI(shareStr, new TTPostUI.Callback(TwitterkCallback));
								postUI.AddToPopup();
							}
						});
					}
				}
				// The icon is drawn after the button, so it sits on top of the button's left part.
				GUI2X.DrawTexture(new Rect(btnRect.x + 10, btnRect.y + 6, 20, 20), twitterIcon);
			}

			if (showF)
			{
				btnRect.x = btnRect.x - btnRect.width - 4;
				if (SoundButton.OnGUI(btnRect, "      Facebook", btnStyle))
				{
					if (AccountData.facebook.Logined)
					{
						WindowUI postUI = new FBPostUI(shareStr, new FBPostUI.Callback(FacebookCallback));
						postUI.AddToPopup();
					}
					else
					{
						AccountData.facebook.Login(() =>
						{
							if (AccountData.facebook.Logined)
							{
								WindowUI postUI = new FBPostUI(shareStr, new FBPostUI.Callback(FacebookCallback));
								postUI.AddToPopup();
							}
						});
					}
				}
				GUI2X.DrawTexture(new Rect(btnRect.x + 10, btnRect.y + 6, 20, 20), facebookIcon);
			}

			// GUI.enabled is reset so the hint and points draw normally. The label still receives
			// enabled, which gates its drag input.
			GUI.enabled = true;
			Rect descRect = new Rect(20, 32, 245, 80);
			descLabel.OnGUI(descRect, hintStr, new RectOffset(8, 8, 8, 8), null, textStyleL, enabled);

			Rect numRect = new Rect(325, 30, 38, 48);
			string pointStr = point.ToString();
			// The digits are centred on x 325, each advancing width−5 = 33. For "50", x moves left
			// by 33 to 292, so the digits land at 292 and 325 and the plus sign at 278.
			numRect.x -= pointStr.Length / 2.0f * (numRect.width - 5);
			Rect addRect = new Rect(numRect.x - 14, numRect.y + 15, 18, 18);
			GUI2X.DrawTexture(addRect, addImg);
			foreach (char c in pointStr)
			{
				// Each character of the point string selects its digit image.
				GUI2X.DrawTexture(numRect, numImg[int.Parse(c.ToString())]);
				numRect.x += numRect.width - 5;
			}

		}

		/// <summary>
		/// Nothing happens on failure. On success the handler is subscribed before SendCmd, and the
		/// returned serial number lets that handler pick out this request's reply.
		/// </summary>
		private void FacebookCallback(bool success)
		{
			if (success)
			{
				if (ID > 0)
				{
					GameData.gameData.OnSendCmdReturn += new GameEventHandler(Facebook_OnSendCmdReturn);
					facebookNo = GameData.gameData.SendCmd(GameCmd.My_EventShare, false, new object[] { ID, "Facebook" });
				}
				else
				{
					GameData.gameData.OnSendCmdReturn += new GameEventHandler(Facebook_OnMyDailyShar);
					facebookNo = GameData.gameData.SendCmd(GameCmd.My_DailyShare, false, new object[] { "facebook" });
				}
			}
		}

		private void TwitterkCallback(bool success)
		{
			if (success)
			{
				if (ID > 0)
				{
					GameData.gameData.OnSendCmdReturn += new GameEventHandler(Twitter_OnSendCmdReturn);
					twitterNo = GameData.gameData.SendCmd(GameCmd.My_EventShare, false, new object[] { ID, "Twitter" });
				}
				else
				{
					GameData.gameData.OnSendCmdReturn += new GameEventHandler(Twitter_OnMyDailyShar);
					twitterNo = GameData.gameData.SendCmd(GameCmd.My_DailyShare, false, new object[] { "twitter" });
				}
			}
		}

		/// <summary>
		/// CheckShare runs whatever the reply code is. Only code "0" hides the Twitter button and
		/// reports AddPoint.
		/// </summary>
		private void Twitter_OnMyDailyShar(GameEventArgs args)
		{
			if (args.cmd == GameCmd.My_DailyShare && args.serialNo == twitterNo)
			{
				// Unsubscribes on the reply to its own request, so each click handles exactly one
				// reply.
				GameData.gameData.OnSendCmdReturn -= Twitter_OnMyDailyShar;
				SystemUI.SystemBtns.systemBtns.CheckShare(null);
				if (args.code == "0")
				{
					showT = false;
					// An AddPoint of 0 shows only "Share succeeded.".
					int p = (args.data.Element("UserDailyShare").Element("AddPoint")).Int32Value();
					if (p > 0)
					{
						MessageBox.Show("Share succeeded. You have gained " + p + " C in game!", null, null, "OK");
					}
					else
					{
						MessageBox.Show("Share succeeded.", null, null, "OK");
					}
				}
			}
		}

		/// <summary>
		/// Same as the Twitter daily handler, but matched on facebookNo, and it hides the Facebook
		/// button.
		/// </summary>
		private void Facebook_OnMyDailyShar(GameEventArgs args)
		{
			if (args.cmd == GameCmd.My_DailyShare && args.serialNo == facebookNo)
			{
				GameData.gameData.OnSendCmdReturn -= Facebook_OnMyDailyShar;
				SystemUI.SystemBtns.systemBtns.CheckShare(null);
				if (args.code == "0")
				{
					showF = false;
					int p = (args.data.Element("UserDailyShare").Element("AddPoint")).Int32Value();
					if (p > 0)
					{
						MessageBox.Show("Share succeeded. You have gained " + p + " C in game!", null, null, "OK");
					}
					else
					{
						MessageBox.Show("Share succeeded.", null, null, "OK");
					}
				}
			}
		}

		/// <summary>
		/// Event-share replies record the platform in SaveData before the code is checked, so the
		/// share is saved even when the reply code is not "0".
		/// </summary>
		private void Facebook_OnSendCmdReturn(GameEventArgs args)
		{
			if (args.cmd == GameCmd.My_EventShare && args.serialNo == facebookNo)
			{
				GameData.gameData.OnSendCmdReturn -= Facebook_OnSendCmdReturn;
				if (saveFlag)
					SaveData.saveData.AddEvent(ID, eventID, null, "Facebook");
				if (args.code == "0")
				{
					showF = false;
					// The reward for an event share comes from UserEventShare/Point, unlike the
					// AddPoint field used by daily shares.
					int p = args.data.Element("UserEventShare").Element("Point").Int32Value();
					if (p > 0)
					{
						MessageBox.Show("Share succeeded. You have gained " + p + " C in game!", null, null, "OK");
					}
					else
					{
						MessageBox.Show("Share succeeded.", null, null, "OK");
					}
				}
			}
		}

		/// <summary>
		/// Twitter counterpart of the Facebook event handler: matched on twitterNo, it records
		/// "Twitter" and hides the Twitter button.
		/// </summary>
		private void Twitter_OnSendCmdReturn(GameEventArgs args)
		{
			if (args.cmd == GameCmd.My_EventShare && args.serialNo == twitterNo)
			{
				GameData.gameData.OnSendCmdReturn -= Twitter_OnSendCmdReturn;
				if (saveFlag)
					SaveData.saveData.AddEvent(ID, eventID, null, "Twitter");
				if (args.code == "0")
				{
					showT = false;
					int p = args.data.Element("UserEventShare").Element("Point").Int32Value();
					if (p > 0)
					{
						MessageBox.Show("Share succeeded. You have gained " + p + " C in game!", null, null, "OK");
					}
					else
					{
						MessageBox.Show("Share succeeded.", null, null, "OK");
					}
				}
			}
		}
	}
}

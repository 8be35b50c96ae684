/*
 * Exercises the share, rate and recruit-message windows in the city, and saved settings and
 * records, by clicking through drawn controls and checking points and save data. The constructor
 * logs out both social accounts before each test, because they outlast it. Post first sends a
 * login message to the network's manager object, then presses that network's button and fills the
 * post window through Send.
 */
using System;
using System.IO;
using System.Linq;
using Data;
using MyGUI;
using MyGUI.Share;
using UnityEngine;
using Xunit;

namespace GameTests
{
	public class ShareTests : GameTest
	{
		public ShareTests()
		{
			// The accounts live as long as the process; a fresh start has none logged in.
			AccountData.facebook.Logout();
			AccountData.twitter.Logout();
		}

		// In the city of PP10001 with the daily prize's message closed.
		private void EnterCityQuiet()
		{
			EnterCity("10001");
			Click("OK");
			Assert.True(Until(() => Game.game.popupManager.Count == 0));
		}

		// Clicks the share window's button for the network (its caption is padded).
		private void Press(string network)
		{
			Assert.True(Until(() => EngineHost.Drawn.Any(c => c.enabled && c.kind == "button" && c.text.Trim() == network)));
			Run("click " + network);
		}

		// The native side reports a login, as it does on iOS, then the post window is sent with text.
		private void Post(string network, string text)
		{
			// Unity's SendMessage calls loginSucess by name on the components of the object named
			// after the network.
			GameObject.Find(network + "Manager").SendMessage("loginSucess", "ok");
			Press(network);
			Assert.True(WaitFor("Share to " + network));
			Send(text);
		}

		private void Send(string text)
		{
			Assert.True(Until(() => EngineHost.Drawn.Any(c => c.kind == "textarea" && c.enabled)));
			Rect r = EngineHost.Drawn.Last(c => c.kind == "textarea").rect;
			Run("tap " + (int)r.center.x + " " + (int)r.center.y);
			// The 140 backspaces empty any text left in the area before the new text is typed.
			Run("type " + new string('\b', 140) + text);
			Click("Share");
		}

		[Fact]
		public void DailyShareFromTheCityPostsAndReportsThePoints()
		{
			EnterCityQuiet();
			Click("Share");
			Assert.True(WaitFor("Share this game on Facebook or Twitter, and get free 10 C in game!"));
			Press("Facebook");
			Press("Twitter");
			Run("frames 10");
			// Without a login, pressing either button opens no post window within ten frames.
			Assert.False(Shows("Share to"));

			Post("Facebook", string.Empty);
			Run("frames 10");
			// An empty post is not sent, so the window is still up ten frames later.
			Assert.True(Shows("Share to Facebook"));
			Send("Hi");
			Assert.True(WaitFor("Share succeeded. You have gained 10 C in game!"));
			Click("OK");
			Post("Twitter", "Hi");
			Assert.True(Until(() => EngineHost.Drawn.Any(c => c.text == "Share succeeded.")));
			Click("OK");
			Run("frames 10");
			Assert.DoesNotContain(EngineHost.Drawn, c => c.kind == "button" && (c.text.Contains("Facebook") || c.text.Contains("Twitter")));
			// This is the 100 C at the start plus 10 from the first share; the second share
			// reports success without points.
			Assert.Equal(110, GameData.gameData.userData.Point);
		}

		[Fact]
		public void EventShareRecordsTheEventAndItsShares()
		{
			EnterCityQuiet();
			UIResult closed = null;
			// Event 1 with id 1001 is opened for both networks, and the result handed back on
			// close is collected.
			new ShareUI(1, 1001, true, true, r => closed = r).AddToPopup();
			Assert.True(WaitFor("Your base reached level 3! Share it and get 20 C!"));
			SaveData.EventSaveData saved = SaveData.saveData.UserEvent[1];
			// Opening the event window records it at once under its key, stamped with the server
			// date.
			Assert.Equal(GameData.gameData.ServerTime.ToShortDateString(), saved.TimeStr);

			Post("Twitter", "Level 3");
			Assert.True(WaitFor("Share succeeded. You have gained 20 C in game!"));
			Assert.True(saved.Twitter && !saved.Facebook);
			Click("OK");
			Post("Facebook", "Level 3");
			Assert.True(Until(() => EngineHost.Drawn.Any(c => c.text == "Share succeeded.")));
			// Once both networks have shared, the event record is removed.
			Assert.Empty(SaveData.saveData.UserEvent);
			Click("OK");
			Click("Cancel");
			Assert.True(Until(() => closed != null));
			// The closing result carries the event id given to the window.
			Assert.Equal(1001, closed.value);
		}

		[Fact]
		public void RateOpensTheReviewPageAndReportsThePoints()
		{
			EnterCityQuiet();
			RateUI rate = new RateUI();
			rate.AddToPopup();
			Click("Rate");
			Assert.True(WaitFor("You have gained 100 C in game!"));
			Assert.Contains(EngineHost.OpenedUrls, u => u.Contains("viewContentsUserReviews") && u.Contains("id=439608299"));
			Assert.True(rate.IsClosingOrClosed);
		}

		[Fact]
		public void FinishingTheRecruitQuestsShowsItsMessage()
		{
			EnterCity("10002", true);
			// Each OK must move the recruit quest on, or Until fails. The loop ends when the
			// current quest is 0.
			while (GameData.gameData.userData.CurNewerTask != 0)
			{
				int task = GameData.gameData.userData.CurNewerTask;
				Click("OK");
				Assert.True(Until(() => GameData.gameData.userData.CurNewerTask != task));
			}
			// A longer wait of 300 is allowed for the closing message to appear.
			Assert.True(Until(() => Shows("Congratulation, you've complate all recruit quest."), 300));
			Assert.True(WaitFor("Congratulation, you've complate all recruit quest.\nShare it and get 50 C in game!"));
		}

		[Fact]
		public void SettingsAndRecordsSurviveARestartPerRole()
		{
			EnterCity("10001");
			SaveData save = SaveData.saveData;
			save.Notification = 0;
			save.Bgm = false;
			save.Sfx = false;
			save.ShowBuildingLv = true;
			save.HotSaleKey = "k2";
			// Adds event 5, shared on Twitter only, and a purchase that has not been confirmed.
			save.AddEvent(5, 1001, "1/2/2030", "Twitter");
			save.AddStoreSave("t1", "point100");

			StartGame();
			save = SaveData.saveData;
			// All the settings, and the server chosen last, come back after the restart.
			Assert.Equal(new object[] { 0, false, false, true, "k2", "Stand-in Server" },
				new object[] { save.Notification, save.Bgm, save.Sfx, save.ShowBuildingLv, save.HotSaleKey, save.LastServer });
			Assert.True(Game.bgmSource.mute && Game.sfxSource.mute);

			EnterCity("10001");
			SaveData.EventSaveData e = SaveData.saveData.UserEvent[5];
			Assert.True(e.EventID == 1001 && e.TimeStr == "1/2/2030" && e.Twitter && !e.Facebook);
			Assert.Equal("point100", SaveData.saveData.GetStoreSave().itemID);

			// With the saved user file removed, entering as 10002 shows that the event and
			// purchase records belong to the role of 10001.
			File.Delete(Path.Combine(dataPath, "playphone_user.txt"));
			EnterCity("10002", true);
			Assert.Empty(SaveData.saveData.UserEvent);
			Assert.Null(SaveData.saveData.GetStoreSave());
		}
	}
}

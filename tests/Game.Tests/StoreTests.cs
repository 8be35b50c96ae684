/*
 * Covers buying point packs, paying points for a job or for materials, and composing equipment, by
 * opening windows on the popup manager and tapping drawn controls. Tap waits until a label lies
 * over an enabled button or toggle and then taps the label's centre, since the captions here are
 * drawn over unlabelled controls. Points start at 100 C, so each total below is 100 plus what is
 * credited or minus what is spent.
 */
using System;
using System.Linq;
using System.Reflection;
using com.playphone.games.battlenova;
using com.unity3d.player;
using Data;
using Data.Classes;
using MyGUI;
using UnityEngine;
using Xunit;

namespace GameTests
{
	/// <summary>
	/// The point store, the point-spending dialog and the compose window, against the game server and
	/// PlayPhone stand-ins.
	/// </summary>
	public class StoreTests : GameTest
	{
		private void Enter()
		{
			EnterCity();
			Click("OK");
		}

		private void Open(WindowUI window)
		{
			Game.game.popupManager.AddPopup(window);
		}

		private DrawnControl Drawn(string text)
		{
			return EngineHost.Drawn.LastOrDefault(c => c.text == text);
		}

		// Taps the unlabelled button or toggle under a label once it takes clicks.
		private void Tap(string label)
		{
			Func<Vector2> at = () => Drawn(label).rect.center;
			// at is evaluated again on each check, so the label may move before it becomes
			// tappable.
			Assert.True(Until(() => Drawn(label) != null && EngineHost.Drawn.Any(c => (c.kind == "button" || c.kind == "toggle") && c.enabled && c.rect.Contains(at()))), "no " + label);
			Run("tap " + at().x + " " + at().y);
		}

		private bool Enabled(string button)
		{
			return EngineHost.Drawn.Any(c => c.kind == "button" && c.text == button && c.enabled);
		}

		[Fact]
		public void StoreSellsPointPacksThroughTheSdkAndCreditsThemOnceTheServerConfirms()
		{
			Enter();
			Open(new StoreUI());
			Assert.True(WaitFor("$ 0.99"));
			Assert.True(Shows("$ 4.99") && Shows("$ 9.99"));
			// Three packs are drawn, each with the same image.
			Assert.Equal(3, EngineHost.Drawn.Count(c => c.text == "img150"));

			Tap("100 C");
			Assert.True(WaitFor("Processing"));
			// No payment was arranged for this tap, so the purchase ends unpaid.
			Assert.True(WaitFor("The purchase was not paid."));
			// A native cancellation that arrives afterwards closes the message without its text
			// ever being drawn.
			UnityPlayer.UnitySendMessage("NativeManager", "CheckoutVShopPackFail", "-999|||Cancelled");
			Assert.True(Until(() => !Shows("The purchase was not paid.")));
			Assert.False(Until(() => Shows("Cancelled"), 30));

			// The next purchase is paid as T1, and the server is told through its test route that
			// T1 is paid.
			PlayPhoneManager.PayNextPurchase("T1");
			Get("/test/pay?tid=T1");
			Tap("100 C");
			// The purchase is saved locally before the server confirms it and is removed once it
			// is credited.
			Assert.True(Until(() => SaveData.saveData.GetStoreSave() != null));
			Assert.False(Shows("Purchase successfully"));
			Assert.True(WaitFor("Purchase successfully, you will get 150 C later."));
			Assert.Null(SaveData.saveData.GetStoreSave());
			// 100 plus the 150 C that the 100 C pack credits gives 250.
			Assert.Equal(250, GameData.gameData.userData.Point);
			Click("OK");
			Assert.True(Until(() => !Shows("Processing")));

			// With the rate raised to 2, a new store draws img200 instead.
			GameData.gameData.envData.Params.AddPointRate = 2;
			Open(new StoreUI());
			Assert.True(Until(() => Drawn("img200") != null));
		}

		[Fact]
		public void APurchaseSavedBeforeARestartIsCreditedWhenTheGameIsEntered()
		{
			Enter();
			SaveData.saveData.AddStoreSave("T2", "point550");
			// The saved purchase is paid on the server before the restart, so the new session
			// credits it: 825 C added to 100 gives 925.
			Get("/test/pay?tid=T2");

			// The phone remembers the player and the server chosen last.
			StartGame();
			Click("OK");
			Assert.True(WaitFor("Purchase successfully, you will get 825 C later."));
			Assert.Null(SaveData.saveData.GetStoreSave());
			Assert.Equal(925, GameData.gameData.userData.Point);
		}

		[Fact]
		public void ConsumePricesAJobByItsTimeAndOffersTheStoreWhenPointsAreShort()
		{
			Enter();
			DateTime now = GameData.gameData.ServerTime;
			// Just over 2 hours long, 1.5 hours gone: 3 hours at twice 5 C, less 1 hour passed.
			Open(new ConsumeUI(PointFuncData.FuncIDs.Build_Complete, now.AddHours(-1.5), 7201, null, 1, 4));
			Assert.True(WaitFor("Finish the building now for 20 C? (full price 30 C, 34% off)"));
			Assert.True(Until(() => Enabled("OK")));
			Click("Cancel");

			// 25 hours at 10 C an hour gives the full 250 C, halved to 125. Since that is more
			// than the 100 C held, the dialog offers Purchase instead of OK.
			Open(new ConsumeUI(PointFuncData.FuncIDs.Unit_Complete, now, 25 * 3600, null, 1, 6));
			Assert.True(WaitFor("Finish training now for 125 C? (full price 250 C, 50% off)"));
			Assert.True(Until(() => Enabled("Purchase")));
			Assert.DoesNotContain(EngineHost.Drawn, c => c.text == "OK");
			Click("Purchase");
			Assert.True(WaitFor("$ 0.99"));
		}

		[Fact]
		public void ConsumeOkSpendsThePointsAndHandsTheReplyToTheCaller()
		{
			Enter();
			GameEventArgs reply = null;
			// A one-hour research job with ten minutes gone, priced at 5 C.
			Open(new ConsumeUI(PointFuncData.FuncIDs.Tech_Complete, GameData.gameData.ServerTime.AddMinutes(-10), 3600, e => reply = e, 5));
			Assert.True(WaitFor("Finish the research now for 5 C?"));
			Click("OK");
			Assert.True(Until(() => reply != null));
			// The caller receives the server's reply to the point spend, with code 0.
			Assert.Equal(GameCmd.My_FuncUse, reply.cmd);
			Assert.Equal("0", reply.code);
			Assert.Equal(95, GameData.gameData.userData.Point);
			// Spending the points finishes the research job, leaving none.
			Assert.Empty(GameData.gameData.userData.TechJobs);
		}

		[Fact]
		public void ComposeListsTheRaceRecipesByLevelAndMakesOneWithGoldAndMaterials()
		{
			Enter();
			Assert.True(Until(() => EngineHost.Drawn.Any(c => c.kind == "toggle" && c.enabled)));
			DrawnControl menu = EngineHost.Drawn.Last(c => c.kind == "toggle");
			// The last drawn toggle is the menu that holds Compose.
			Run("tap " + menu.rect.center.x + " " + menu.rect.center.y);
			Click("Compose");
			Assert.True(WaitFor("Lv: 40"));
			Assert.True(Until(() => Drawn("Iron Sword") != null));
			// Recipes are listed by level, with the lower level above.
			Assert.True(Drawn("Scrap Gloves").rect.y < Drawn("Iron Sword").rect.y);
			// Recipes of the other races are not listed.
			Assert.False(Shows("Hive Claw") || Shows("Fire Ball") || Shows("Plasma Helmet"));

			Tap("Iron Sword");
			Assert.True(Until(() => Drawn("2/3") != null && Enabled("Replenish")));
			// A material count below its need is drawn red, while 5 of 2 and gold within reach
			// stay white.
			Assert.Equal(Color.red, Drawn("2/3").color);
			Assert.Equal(Color.white, Drawn("5/2").color);
			Assert.Equal(Color.white, Drawn("Gold: 100").color);
			Assert.False(Enabled("Compose"));

			Tap("Lv: 20");
			Tap("Nova Armor");
			Assert.True(Until(() => Drawn("Gold: 9000") != null));
			Assert.Equal(Color.red, Drawn("Gold: 9000").color);
			// Gold cannot be replenished, so neither button becomes enabled within 30.
			Assert.False(Until(() => Enabled("Compose") || Enabled("Replenish"), 30));

			Tap("Lv: 1");
			Tap("Scrap Gloves");
			Assert.True(Until(() => Enabled("Compose")));
			Click("Compose");
			Assert.True(WaitFor("Compose Successful!"));
			Assert.Equal(5450, GameData.gameData.userData.Money);
		}

		[Fact]
		public void ReplenishBuysTheMissingMaterialsThroughConsume()
		{
			Enter();
			Open(new ComposeUI());
			Tap("Iron Sword");
			Click("Replenish");
			// The one missing Iron Sword material costs 2 C, taking 100 to 98 and 2/3 to 3/3.
			Assert.True(WaitFor("Buy the missing materials for 2 C?"));
			Click("OK");
			Assert.True(Until(() => Drawn("3/3") != null && Enabled("Compose")));
			Assert.Equal(98, GameData.gameData.userData.Point);
		}
	}
}

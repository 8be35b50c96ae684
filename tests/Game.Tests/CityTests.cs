/*
 * Drives the city scene through the Player's commands and checks what it draws and what the game
 * data holds afterwards: the entry prize, collecting, the server broadcast, battle results,
 * sidebars, the delayed sale, Back navigation, the system menu and the new-role guide. Each test
 * enters the city through OpenCity or EnterCity. It finds sprites on the stage's first map and
 * turns their world positions into screen points before tapping. Waits go through Until, so an
 * assertion holds only once frames have run and server replies have come in within its bound.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Core;
using Data;
using Data.Classes;
using MyGUI;
using Scene.City;
using UnityEngine;
using Xunit;

namespace GameTests
{
	public class CityTests : CityTest
	{
		/// <summary>
		/// Read on each access, so it follows the stage even after a test assigns stage anew.
		/// </summary>
		private List<Sprite2D> Sprites { get { return stage.maps[0].sprites; } }

		// Centres the camera on the sprite, then taps it.
		private void TapOn(Sprite2D s)
		{
			stage.camera.SetPosCenter(s.X, s.Y);
			// One frame runs between centring and tapping, so the tap is made after the camera has
			// had a frame at its new centre.
			Run("frames 1");
			Tap(ToScreen(s));
		}

		/// <summary>
		/// Opens the system menu and clicks an item. It first asserts that the popup stack empties,
		/// so the menu button is tapped with no window open.
		/// </summary>
		private void MenuItem(string item)
		{
			Assert.True(Until(() => Game.game.popupManager.Count == 0));
			Run("tap 460 300"); // the system menu's button
			Click(item);
		}

		// A tap within the same frames, so no reply can come between two of them.
		private static void QuickTap(Vector3 p)
		{
			// Press in one frame and release in the next: two frames per tap, so two QuickTaps
			// take four frames.
			EngineHost.SetMouse(p.x, p.y, true);
			EngineHost.Frame();
			EngineHost.SetMouse(p.x, p.y, false);
			EngineHost.Frame();
		}

		[Fact]
		public void EnteringShowsTheBarsAndTheDailyPrizeOnlyOnce()
		{
			EnterCity();
			Assert.True(WaitFor("Daily prize: you receive 500 gold!"));
			Assert.True(Shows("Money 5500") && Shows("Rep 1200") && Shows("a 500") && Shows("b 300"));
			Assert.Contains(EngineHost.Drawn, c => c.text == "Back");
			// Share is drawn inside the prize box, and OK then dismisses it.
			Assert.True(WaitFor("Share"));
			Click("OK");

			Click("Back");
			Click("Alpha Base");
			Assert.True(Until(() => Game.game.scene is CityScene));
			// Until with 60 frames returns false only if the prize text was not drawn in any of
			// those frames, so re-entering the city in the same session gives no second prize.
			Assert.False(Until(() => Shows("Daily prize"), 60));
			Assert.Equal(0, Game.game.popupManager.Count);
		}

		[Fact]
		public void CollectingGrowsTheBarFloatsTheNumberAndASecondTapWaitsForTheFirstReply()
		{
			OpenCity();
			// The city's private queue of building IDs whose collect waits behind a reply still in
			// flight.
			Queue<int> queue = Field<Queue<int>>(city, "collectResSendQueue");
			Func<DrawBatch.Quad> number = () => DrawBatch.batch.flushed.FirstOrDefault(q => q.text == "a+100");
			QuickTap(ToScreen(Sprites.OfType<BuildingSpr>().Single(b => b.data.ID == 2)));
			QuickTap(ToScreen(Sprites.OfType<BuildingSpr>().Single(b => b.data.ID == 7)));
			// Both taps land before any reply: building 2 is sent at once and building 7 waits in
			// the queue.
			Assert.Equal(new[] { 7 }, queue);
			// Building 2's reply raises bar a from 500 to 600 and floats "a+100".
			Assert.True(WaitFor("a 600"));
			Assert.True(Until(() => number() != null));
			float y = number().rect.y;
			Run("frames 5");
			// The floating number rises: after five frames its rect's y is smaller than before.
			Assert.True(number().rect.y < y);
			// Only after the first reply is building 7's collect sent: b goes from 300 to 330 and
			// the queue empties.
			Assert.True(WaitFor("b 330"));
			Assert.Empty(queue);
			// Within 60 frames the number leaves the flushed batch and no NumSpr sprite remains.
			Assert.True(Until(() => number() == null && !Sprites.OfType<NumSpr>().Any(), 60));
		}

		[Fact]
		public void TheHeartbeatBringsTheServersBroadcastUnderTheTopBar()
		{
			OpenCity();
			Assert.False(Shows("The stand-in server is open."));
			// A single frame given 31 s, after which the heartbeat's broadcast is awaited.
			EngineHost.Frame(31f);
			Assert.True(WaitFor("The stand-in server is open. Good luck, commanders!"));
		}

		[Fact]
		public void TheBattleCheckShowsTheResultOfAnAttackOnceItHasArrived()
		{
			// A world of this test's own, where Ash's attack arrives a second after the server starts.
			Directory.CreateDirectory(dataPath);
			string world = Path.Combine(dataPath, "world.xml");
			// Copies the shipped world file and moves the attack's arrival from +90 to +1 second.
			File.WriteAllText(world, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "world.xml")).Replace("<ETime>+90</ETime>", "<ETime>+1</ETime>"));
			// Restarts this test's server with that world, in place of the one the constructor
			// started.
			StartServer(world);
			OpenCity();
			// Real time passes, so the attack has arrived on the server's clock before the check.
			Thread.Sleep(1000);
			// An 11 s frame brings the client's battle check due.
			EngineHost.Frame(11f);
			Assert.True(WaitFor("Ash attacked Demon Lair: victory!"));
		}

		[Fact]
		public void SidebarsOfABuildingAPlotAndARuinChangeTheCity()
		{
			OpenCity();
			// The Gas Plant is drawn over the Command Center's corner: a tap there selects the Gas Plant.
			BuildingSpr gas = Sprites.OfType<BuildingSpr>().Single(b => b.data.ID == 3);
			// The Gas Plant's first collision rect. The tap point is offset by (2, 10) from its
			// origin in world units and then mapped through the camera.
			Rect corner = gas.cdGroups[0][0];
			stage.camera.SetPosCenter(gas.X, gas.Y);
			Run("frames 1");
			Tap(stage.camera.Trans.MultiplyPoint3x4(new Vector3(gas.X + corner.x + 2, gas.Y + corner.y + 10, 0)));
			Assert.True(WaitFor("Gas Plant"));
			TapOn(Sprites.OfType<BuildingSpr>().Single(b => b.data.ID == 6));
			Assert.True(WaitFor("Barracks"));
			Assert.True(Shows("Status: Normal"));
			Click("Upgrade");
			// Upgrade sets building 6 of city 1 to Uping, and the button leaves the sidebar.
			Assert.True(Until(() => GameData.gameData.userData.Citys[1].Builds[6].Status == BuildData.BuildStatus.Uping));
			Assert.True(Until(() => !Shows("Upgrade")));

			int builds = GameData.gameData.userData.Citys[1].Builds.Count;
			// A free plot: a visible sprite with a plot code in extra that is neither a building
			// nor a ruin. Plots under buildings are hidden.
			Sprite2D plot = Sprites.First(s => s.extra > 0 && s.visible && !(s is BuildingSpr) && !(s is LockSpr));
			TapOn(plot);
			Click("Ore Mine");
			Assert.True(Until(() => GameData.gameData.userData.Citys[1].Builds.Count == builds + 1));
			// Building adds one entry to city 1's builds and puts a building sprite at the plot's
			// position.
			Assert.True(Until(() => Sprites.OfType<BuildingSpr>().Any(b => b.X == plot.X && b.Y == plot.Y)));

			LockSpr ruin = Sprites.OfType<LockSpr>().First();
			TapOn(ruin);
			Click("Clear");
			// Checked with Any, since several LockSpr can share one ruin ID.
			Assert.True(Until(() => !Sprites.OfType<LockSpr>().Any(s => s.data.ID == ruin.data.ID)));
		}

		[Fact]
		public void TheHotSalePopsOnceTenSecondsAfterEntry()
		{
			// EnterCity stops in the frame that opened the city scene and started its delay.
			EnterCity();
			// Time.time of that frame is where the sale's delay starts.
			float opened = Time.time;
			Click("OK");
			Assert.True(Until(() => Shows("Hot Sale: Point Pack")));
			Assert.True(Time.time - opened >= 10f);
			Click("Close");
			Click("Back");
			Click("Alpha Base");
			Assert.True(Until(() => Game.game.scene is CityScene));
			// After re-entry the sale does not pop again within 400 frames.
			Assert.False(Until(() => Shows("Hot Sale"), 400));
		}

		[Fact]
		public void BackGoesToSpaceFromTheMainCityAndToThePlanetFromAnotherThenUpToSpace()
		{
			OpenCity();
			// From the main city (Alpha Base, city 1) Back leads to space.
			Click("Back");
			Assert.True(Until(() => Game.game.scene is Scene.Space.SpaceScene));
			Click("Beta Outpost");
			Assert.True(Until(() => Game.game.scene is CityScene && GameData.gameData.userData.curCityID == 2));
			// From another city (Beta Outpost, city 2) Back leads to the planet, and Back from the
			// planet leads to space.
			Click("Back");
			Assert.True(Until(() => Game.game.scene is Scene.Planet.PlanetScene));
			Click("Beta Outpost");
			Assert.True(Until(() => Game.game.scene is CityScene && GameData.gameData.userData.curCityID == 2));
			Click("Back");
			Assert.True(Until(() => Game.game.scene is Scene.Planet.PlanetScene));
			Click("Back");
			Assert.True(Until(() => Game.game.scene is Scene.Space.SpaceScene));
			Click("Alpha Base");
			Assert.True(Until(() => Game.game.scene is CityScene && GameData.gameData.userData.curCityID == 1));
		}

		[Fact]
		public void TheSystemMenuSlidesOpenAndEachItemOpensItsWindow()
		{
			OpenCity();
			bool dashboard = false;
			// The lambda is an instance handler, and the next StartGame strips instance handlers
			// from static events. Rank is checked by this event, not by a window.
			NativeManager.onDashboardShown += () => dashboard = true;
			MenuItem("Option");
			Assert.True(Until(() => Game.game.popupManager.popupWindows.LastOrDefault() is OptionUI));
			// Each window is closed before the next item, so MenuItem's wait for an empty stack
			// can pass.
			Game.game.popupManager.popupWindows.Last().Close();
			MenuItem("Items");
			Assert.True(Until(() => Game.game.popupManager.popupWindows.LastOrDefault() is ItemUI));
			Game.game.popupManager.popupWindows.Last().Close();
			MenuItem("Compose");
			Assert.True(Until(() => Game.game.popupManager.popupWindows.LastOrDefault() is ComposeUI));
			Game.game.popupManager.popupWindows.Last().Close();
			MenuItem("Rank");
			Assert.True(Until(() => dashboard));
		}

		[Fact]
		public void ANewRoleGetsTheGuideOfItsTaskAndOKSubmitsIt()
		{
			// Its own user ID, and newRole so that the race and names are filled in.
			EnterCity("10002", true);
			int task = GameData.gameData.userData.CurNewerTask;
			Assert.True(WaitFor(GameData.gameData.envData.NewerTasks[task].Guide));
			Click("OK");
			// OK submits the current newer task: CurNewerTask goes up by one and the next task's
			// guide shows.
			Assert.True(WaitFor(GameData.gameData.envData.NewerTasks[task + 1].Guide));
			Assert.Equal(task + 1, GameData.gameData.userData.CurNewerTask);

			// The step that asks for a collect: the camera stays pinned and unzoomed, the guided tap collects.
			Click("OK");
			Assert.True(Until(() => GameData.gameData.userData.CurNewerTask == task + 2));
			// EnterCity, unlike OpenCity, leaves city and stage unset, so they are read here.
			city = (CityScene)Game.game.scene;
			stage = Field<Stage>(city, "stage");
			float scale = stage.camera.scale;
			Run("wheel 1");
			Drag(100, 150, 80, 40);
			// Neither the wheel nor the drag moves the camera: it keeps its scale and stays at x
			// 610, y 125.
			Assert.Equal((scale, 610f, 125f), (stage.camera.scale, stage.camera.x, stage.camera.y));
			int ore = GameData.gameData.userData.Res[10001].Count;
			Tap(ToScreen(Sprites.OfType<BuildingSpr>().First(b => b.data.AddResID == 10001)));
			// The guided tap on a building that adds resource 10001 raises that resource's count.
			Assert.True(Until(() => GameData.gameData.userData.Res[10001].Count > ore));
		}
	}
}

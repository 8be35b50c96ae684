/*
 * Drives the game through its login flow, from the share server's notice and server list to the
 * menu, server selection, role creation and entry into the city, asserting on drawn text and saved
 * preferences. Each test starts the game itself. OpenServers signs in and opens server selection
 * only after the server list has been saved. Control returns the most recently drawn control with
 * an exact caption, or null when there is none, which is why callers use ?.
 */
using System;
using System.Linq;
using Scene.City;
using UnityEngine;
using Xunit;

namespace GameTests
{
	public class LoginTests : GameTest
	{
		[Fact]
		public void ServerListAndNoticeComeFromTheShareServer()
		{
			StartGame();
			Assert.True(WaitFor("Welcome to the stand-in server!\n\nDaily prize"));
			// The saved list is a server name, a comma and the address of the local server on this
			// test's port.
			Assert.True(Until(() => PlayerPrefs.GetString("serverList") == "Stand-in Server,http://127.0.0.1:" + port));
		}

		[Fact]
		public void ConnectingTurnsToTheMenuOrStraightToServersOnceSignedIn()
		{
			StartGame();
			Assert.True(Shows("Connecting..."));
			Click("Login");
			Assert.True(WaitFor("Enter Game"));
			StartGame();
			bool menu = false;
			// The flag records any frame that showed the menu on the way, so the second start must
			// reach Select Server without the menu ever being drawn.
			Assert.True(Until(() => { menu |= Shows("Enter Game"); return Shows("Select Server"); }));
			Assert.False(menu);
		}

		[Fact]
		public void LoginSignsInOnTheDashboardAndEnterGameOpensServers()
		{
			StartGame();
			bool dashboard = false;
			NativeManager.onDashboardShown += () => dashboard = true;
			Click("Login");
			Click("Enter Game");
			// This is asserted right after the clicks with no wait, so the dashboard event must
			// already have been raised.
			Assert.True(dashboard);
			Assert.True(WaitFor("Select Server"));
		}

		[Fact]
		public void CancelWhileEnteringGoesBackToTheMenu()
		{
			OpenServers();
			Click("Stand-in Server");
			Signal("STOP");
			Click("OK");
			Click("Cancel");
			Signal("CONT");
			Assert.True(WaitFor("Enter Game"));
			// Cancel was clicked between the STOP and CONT signals, and the city scene must not
			// appear within a wait of 60 afterwards.
			Assert.False(Until(() => Game.game.scene is CityScene, 60));
		}

		[Fact]
		public void AnAccountWithoutRoleCreatesOneInRaceSelection()
		{
			// The user id 10002 has an account with no role, so entering a server leads to race
			// selection.
			Environment.SetEnvironmentVariable("PLAYPHONE_USER_ID", "10002");
			OpenServers();
			Click("Stand-in Server");
			Click("OK");
			Assert.True(Until(() => Control("< Previos")?.enabled == true));
			Assert.False(Control("Next >").enabled);
			// This tap picks a race, which is what lets Next be clicked.
			Run("tap 90 160");
			Click("Next >");
			Assert.True(Until(() => EngineHost.Drawn.Any(c => c.kind == "textfield" && c.enabled)));
			Run("tap 300 148");
			Run("type Base");
			// Complete stays disabled with only one of the two fields filled: here only the
			// second, and below only the first, after four backspaces empty the second.
			Assert.False(Control("Complete >").enabled);
			Run("tap 300 110");
			Run("type Commander");
			Run("tap 300 148");
			Run("type \b\b\b\b");
			Assert.False(Control("Complete >").enabled);
			Run("type Base");
			Click("Complete >");
			Assert.True(WaitFor("The name Commander is already taken."));
			Click("OK");
			Assert.True(Until(() => Control("Commander")?.enabled == true));
			Run("tap 300 110");
			Run("type 12345");
			// The name takes at most ten characters, so after the nine of Commander only the 1 of
			// 12345 fits.
			Assert.True(Shows("Commander1") && !Shows("Commander12"));
			Click("Complete >");
			Assert.True(Until(() => Game.game.scene is CityScene && Data.GameData.gameData.Logined));
		}

		[Fact]
		public void AnEntryFailureShowsTheMessageAndGoesBackToTheMenu()
		{
			OpenServers();
			Click("Stand-in Server");
			string message = null;
			Data.GameData.gameData.OnEnterGameFail += e => message = e.message;
			Signal("KILL");
			Click("OK");
			// Waits for the failure text carried by the event to be drawn and for the wait message
			// to be gone.
			Assert.True(Until(() => message != null && Shows(message) && !Shows("Entering game...")));
			Click("OK");
			// No wait box is left over the menu.
			Click("Enter Game");
			Assert.True(WaitFor("Select Server"));
		}

		[Fact]
		public void AChangedOptionSurvivesARestart()
		{
			StartGame();
			Assert.True(WaitFor("Login"));
			Run("tap 444 286");
			Click("Music: On");
			Assert.True(WaitFor("Music: Off"));
			// At the login screen, the options have no building level entry.
			Assert.False(Shows("Building Level"));
			StartGame();
			// The mute comes from the saved option before the login screen is even waited for.
			Assert.True(Game.bgmSource.mute);
			Assert.True(WaitFor("Login"));
			Run("tap 444 286");
			Assert.True(WaitFor("Music: Off"));
		}

		// Signs in and opens server selection once the server list has come (it is read when the window opens).
		private void OpenServers()
		{
			StartGame();
			Assert.True(Until(() => PlayerPrefs.HasKey("serverList")));
			Click("Login");
			Click("Enter Game");
		}

		private DrawnControl Control(string text)
		{
			return EngineHost.Drawn.LastOrDefault(c => c.text == text);
		}
	}
}

/*
 * Opens the items, hero, hero selector, help defense and mail windows in the city and checks what
 * they draw, what their buttons do and what the player pays. TapOn waits for a control of the
 * given kind and caption, then taps the centre of the last one drawn. It formats the coordinates
 * with the invariant culture, so a decimal comma never reaches the tap command. Closed waits until
 * a window has left the popup manager's list.
 */
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Data.Classes;
using Data.Classes.ActionData;
using MyGUI;
using UnityEngine;
using Xunit;

namespace GameTests
{
	public class WindowTests : GameTest
	{
		private void TapOn(string kind, string text)
		{
			Assert.True(Until(() => EngineHost.Drawn.Any(c => c.kind == kind && c.text == text)), "no " + text);
			Vector2 p = EngineHost.Drawn.Last(c => c.kind == kind && c.text == text).rect.center;
			Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", p.x, p.y));
		}

		private bool Enabled(string text)
		{
			return EngineHost.Drawn.Any(c => c.text == text && c.enabled);
		}

		// The city with the daily prize's message answered.
		private void EnterCityAndDismiss()
		{
			EnterCity();
			Click("OK");
			// The city is used only once Back takes clicks.
			Assert.True(Until(() => Enabled("Back")));
		}

		private bool Closed(WindowUI window)
		{
			return Until(() => !Game.game.popupManager.popupWindows.Contains(window));
		}

		[Fact]
		public void ItemsListsTabsShowsTheSelectionAndSells()
		{
			EnterCityAndDismiss();
			Run("tap 460 300"); // the system menu's button
			Click("Items");
			Assert.True(WaitFor("Weapon\nHero level: 1\nSell: 50 Gold"));
			Click("SKill");
			Assert.True(WaitFor("Learned from hero level 1"));
			// Skills cannot be sold.
			Assert.False(Enabled("Sell"));
			Click("Item");
			TapOn("texture", "50001");
			Assert.True(WaitFor("Cuts a job short."));
			// Item 50001 is shown but cannot be sold.
			Assert.False(Enabled("Sell"));
			TapOn("texture", "30001");
			Assert.True(WaitFor("Sell: 5 Gold"));
			Click("Sell");
			// Selling the 5 Gold item raises the shown money to 5510 and removes the item from the
			// list.
			Assert.True(WaitFor("Money 5510"));
			Assert.DoesNotContain(EngineHost.Drawn, c => c.text == "30001");
		}

		[Fact]
		public void HeroListShowsTheCityHeroesAndDetailsRenames()
		{
			EnterCityAndDismiss();
			Run("tap 360 40"); // the Command Center, where the city's camera starts
			Click("Heroes");
			Assert.True(WaitFor("Command Center (Lv: 3)"));
			// Vera is not among the listed heroes.
			Assert.True(Until(() => new[] { "Rex", "Nova", "Kane", "Ash" }.All(Shows)) && !Shows("Vera"));
			Click("Details");
			Click("Rename");
			Assert.True(WaitFor("Input new name: "));
			// OK stays disabled while the new name is empty.
			Assert.False(Enabled("OK"));
			TapOn("textfield", string.Empty);
			Run("type Zed");
			Click("OK");
			Assert.True(WaitFor("Rename the hero for 10 C?"));
			Click("OK");
			// 10 C are taken from 100, and the new name shows as a label once the input window is
			// gone.
			Assert.True(Until(() => Shows("C 90") && EngineHost.Drawn.Any(c => c.text == "Zed" && c.kind == "label") && !Shows("Input new name: ")));
		}

		[Fact]
		public void HeroSelectorPicksByFilterChoosesTheOnlyOneAndClosesOnNone()
		{
			EnterCityAndDismiss();
			int picked = 0;
			HeroSelectorUI.OnHeroSelected pick = id => picked = id;
			// Only heroes of level 4 or above are offered, which leaves out Nova.
			HeroSelectorUI window = new HeroSelectorUI(new Rect(0, 0, 200, 100), 1, h => h.Level >= 4, pick);
			Game.game.popupManager.AddPopup(window);
			Assert.True(WaitFor("Ash (Lv: 6)") && Shows("Kane (Lv: 4)") && !Shows("Nova"));
			TapOn("label", "Rex (Lv: 5)");
			Assert.True(Closed(window));
			// Picking Rex closes the window and reports id 1.
			Assert.Equal(1, picked);

			window = new HeroSelectorUI(new Rect(0, 0, 200, 100), 1, h => h.Action.Action == ActionType.Attack, pick);
			Game.game.popupManager.AddPopup(window);
			// With a single hero passing the filter, the window picks hero 4 by itself and closes.
			Assert.True(Closed(window));
			Assert.Equal(4, picked);

			picked = 0;
			window = new HeroSelectorUI(new Rect(0, 0, 200, 100), 1, h => h.Level > 10, pick);
			Game.game.popupManager.AddPopup(window);
			Assert.True(Closed(window));
			// With no hero passing, the window closes without calling back, so picked stays 0.
			Assert.Equal(0, picked);
		}

		[Fact]
		public void HelpDefenseListsHelpersSpeedsUpMarchersAndInvitesBack()
		{
			EnterCityAndDismiss();
			Game.game.popupManager.AddPopup(new HelpDefUI());
			Click("Beta Outpost");
			Assert.True(WaitFor("Nova(Lv: 3)") && WaitFor("Kane(Lv: 4)"));
			Click("Shortcut");
			Assert.True(WaitFor("Halve the march time for 8 C?"));
			Click("OK");
			// 8 C taken from 100 leaves 92.
			Assert.True(WaitFor("C 92"));
			// Only the start of the halved countdown is matched.
			Assert.True(WaitFor("Arrives in 00:1"));
			Click("Invite Back");
			Click("Yes");
			// The invited hero leaves the list while the other stays.
			Assert.True(Until(() => !Shows("Nova(Lv: 3)")));
			Assert.True(Shows("Kane(Lv: 4)"));
		}

		[Fact]
		public void AHeroOfTheHelpDefenseListShowsTheDetailsTheServerGives()
		{
			EnterCityAndDismiss();
			Game.game.popupManager.AddPopup(new HelpDefUI());
			Click("Beta Outpost");
			Assert.True(WaitFor("Nova(Lv: 3)"));
			TapOn("texture", "2"); // Nova's icon
			Assert.True(WaitFor("Atk: 30") && Shows("Exp: 40/300"));
		}

		[Fact]
		public void MailRepliesAnswersAGuildRequestOnceAndSystemMailOnlyCloses()
		{
			EnterCityAndDismiss();
			// Fetches the mailbox from the game server; the later checks use its first row as a
			// guild request and its second as a system mail.
			XElement[] mails = XElement.Parse(Get("/game.ashx?cmd=My_Heart&sn=1&uid=PP10001")).Element("User").Element("Mails").Elements("row").ToArray();
			bool replied = false;
			// For mail of type 0 from a player, Reply reports true and closes the window.
			MailContentUI window = new MailContentUI(new MailData(XElement.Parse("<row><Sender>Vera</Sender><Title>Hi</Title><Type>0</Type></row>")), r => replied = r);
			Game.game.popupManager.AddPopup(window);
			Click("Reply");
			Assert.True(replied && Closed(window));

			MailData request = new MailData(mails[0]);
			Game.game.popupManager.AddPopup(window = new MailContentUI(request, null));
			Assert.True(WaitFor("Refuse"));
			Click("Agree");
			Assert.True(Closed(window));
			// The server records the answer by marking the request's Opr as 1.
			Assert.True(Until(() => XElement.Parse(Get("/game.ashx?cmd=My_Heart&sn=2&uid=PP10001")).Element("User").Element("Mails").Element("row").Element("Opr").Value == "1"));
			Game.game.popupManager.AddPopup(window = new MailContentUI(request, null));
			Assert.True(WaitFor("Orion asks to join your guild."));
			// An answered request no longer offers Agree or Refuse.
			Assert.False(Shows("Agree") || Shows("Refuse"));

			Game.game.popupManager.AddPopup(new MailContentUI(new MailData(mails[1]), null));
			Assert.True(WaitFor("Welcome aboard, commander!"));
			// System mail offers only Close.
			Assert.True(Shows("Close") && !Shows("Reply") && !Shows("Agree"));
		}
	}
}

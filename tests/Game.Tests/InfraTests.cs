/*
 * Checks what the game's windows are built on. InfraRules covers time formatting, XML defaults and
 * Rect helpers without starting the game. InfraTests starts the game to check the popup stack, a
 * window's open and close states, pointer gestures and the translation queue. The pointer checks
 * set mouse, wheel and touches on EngineHost one frame at a time and read Touch and GUITouch after
 * each frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using MyGUI;
using UnityEngine;
using Xunit;

namespace GameTests
{
	/// <summary>
	/// The rules the windows rest on that need no game.
	/// </summary>
	public class InfraRules
	{
		[Fact]
		public void TimeUtilFormatsRoundedHoursMinutesSeconds()
		{
			// Milliseconds are shown as whole seconds: 3723400 ms is 3723.4 s, shown as 01:02:03.
			// Hours are not capped at 24.
			Assert.Equal(new[] { "01:02:03", "00:00:01", "00:00:00", "123:00:00" },
				new[] { 3723400d, 1499d, 0d, 123 * 3600000d }.Select(TimeUtil.getTimeStr));
			// A past time gives zero, not a negative span.
			Assert.Equal(TimeSpan.Zero, TimeUtil.getTimeRemaining(DateTime.Now.AddHours(-1)));
			// Counted from the server time, so two hours past it shows 02:00:00.
			Assert.Equal("02:00:00", TimeUtil.getTimeRemainingStr(Data.GameData.gameData.ServerTime.AddHours(2)));
		}

		[Fact]
		public void XmlParsersGiveDefaultsForMissingOrBadText()
		{
			XElement x = XElement.Parse("<r><b>2</b><t>2030-01-02 03:04:05</t></r>");
			Assert.Equal(0, x.ElementOrDefault("missing").Int32Value());
			Assert.Equal("", x.ElementOrDefault("missing").StringValue());
			Assert.Equal(new DateTime(2030, 1, 2, 3, 4, 5), x.Element("t").DateTimeValue());
			// A missing element gives 0 or an empty string, and text that is not a date gives
			// DateTime.MinValue.
			Assert.Equal(DateTime.MinValue, x.Element("b").DateTimeValue());
		}

		[Fact]
		public void RectsTouchingAtAnEdgeIntersect()
		{
			Rect a = new Rect(0, 0, 10, 10);
			Rect corner = new Rect(10, 10, 5, 5);
			// Rects meeting only at the corner (10, 10) count as intersecting, either way round.
			Assert.True(a.IntersectsWith(corner) && corner.IntersectsWith(a));
			Assert.Equal(new Rect(5, 5, 5, 5), a.Intersect(new Rect(5, 5, 20, 20)));
			// Disjoint rects intersect in an all-zero rect.
			Assert.Equal(new Rect(0, 0, 0, 0), a.Intersect(new Rect(20, 20, 5, 5)));
			// Offset moves the origin and keeps the size.
			Assert.Equal(new Rect(2, 3, 10, 10), a.Offset(new Vector2(2, 3)));
		}
	}

	/// <summary>
	/// Popups, windows, pointer gestures and translation inside the running game.
	/// </summary>
	public class InfraTests : GameTest
	{
		private bool Enabled(string text)
		{
			// True when a drawn control with exactly this text takes input.
			return EngineHost.Drawn.Any(c => c.text == text && c.enabled);
		}

		[Fact]
		public void PopupsStackTopFirstAndHideWhatIsBelowAnExclusiveWindow()
		{
			StartGame();
			WindowUI bottom = new MyGUI.Share.RateUI();
			bottom.AddToPopup();
			WindowUI middle = new OptionUI(true);
			// Marked mono, the option window hides what lies below it.
			middle.mono = true;
			middle.AddToPopup();
			MessageBox top = MessageBox.Show("Top", null, null, "C");
			Assert.True(Until(() => top.IsShown && middle.IsShown));
			EngineHost.Frame();
			// popupWindows lists the top window first, the reverse of the order they were added
			// in.
			Assert.Equal(new WindowUI[] { top, middle, bottom }, Game.game.popupManager.popupWindows);
			Assert.False(Shows("Rate"));
			Assert.True(Enabled("C") && !Enabled("Close"));
			// Only the top window takes input, and the option window is drawn before the box above
			// it.
			Assert.True(EngineHost.Drawn.FindIndex(c => c.text == "Option") < EngineHost.Drawn.FindIndex(c => c.text == "Top"));

			bottom.AddToPopup();
			EngineHost.Frame();
			// Adding a window that is already in the stack moves it to the top: the count stays 3
			// and its buttons take input.
			Assert.Equal(3, Game.game.popupManager.Count);
			Assert.True(Enabled("Rate") && !Enabled("C"));
		}

		[Fact]
		public void WindowTakesInputOnlyWhenOpenAndLeavesWhenClosed()
		{
			StartGame();
			Assert.True(Until(() => Enabled("Login")));
			MessageBox box = MessageBox.Show("Hi");
			Assert.True(Until(() => Shows("OK")));
			// The box is drawn while it slides in, but its OK stays disabled until the box is
			// fully shown.
			Assert.True(box.IsShowing && !Enabled("OK"));
			Assert.True(Until(() => box.IsShown && Enabled("OK")));
			Run("click OK");
			Assert.True(box.IsClosingOrClosed);
			// The click starts closing, and the box leaves the stack once it has closed.
			Assert.True(Until(() => !Game.game.popupManager.popupWindows.Contains(box)));
		}

		[Fact]
		public void PointerGivesClickDragAndZoom()
		{
			StartGame();
			EngineHost.SetScreen(960, 640);
			EngineHost.Frame();
			EngineHost.SetMouse(200, 200, true);
			EngineHost.Frame();
			Assert.True(Touch.IsDown && GUITouch.IsDown);
			// On a 960x640 screen, a press at (200, 200) reads as (100, 100): positions are
			// halved.
			Assert.Equal(new Vector2(100, 100), Touch.position);
			EngineHost.SetMouse(205, 200, true);
			EngineHost.Frame();
			EngineHost.SetMouse(205, 200, false);
			EngineHost.Frame();
			// A move of 5 screen pixels between press and release still counts as a click.
			Assert.True(Touch.IsClick && GUITouch.IsClick);

			foreach (int y in new[] { 200, 220, 240 })
			{
				EngineHost.SetMouse(200, y, true);
				EngineHost.Frame();
			}
			Assert.True(Touch.IsDrag && GUITouch.IsDrag);
			// DragDelta is the last step: 20 screen pixels, halved to 10.
			Assert.Equal(new Vector2(0, 10), Touch.DragDelta);
			Assert.Equal(new Vector2(0, 10), GUITouch.DragDelta);
			EngineHost.SetMouse(200, 240, false);
			EngineHost.Frame();
			// A release after a drag is not a click.
			Assert.False(Touch.IsClick || GUITouch.IsClick);

			EngineHost.SetWheel(-1);
			EngineHost.Frame();
			// One wheel step back gives a zoom factor of 0.8.
			Assert.True(Touch.IsZoom && Touch.ZoomDelta == 0.8f && GUITouch.IsZoom && GUITouch.ZoomDelta == 0.8f);
			EngineHost.Frame();
			EngineHost.SetTouches(new Vector2(100, 100), new Vector2(200, 100));
			EngineHost.Frame();
			// Two touches 100 apart start a pinch with no zoom yet.
			Assert.False(Touch.IsZoom);
			EngineHost.SetTouches(new Vector2(100, 100), new Vector2(250, 100));
			EngineHost.Frame();
			// Spreading the touches to 150 apart gives 150 / 100 = 1.5.
			Assert.True(Touch.IsZoom && Touch.ZoomDelta == 1.5f && GUITouch.ZoomDelta == 1.5f);
			EngineHost.SetTouches();
			EngineHost.Frame();
			Assert.True(Touch.IsNormal && GUITouch.IsNormal);
		}

		[Fact]
		public void TranslateQueuesUnknownTextAndCachesReplies()
		{
			StartGame();
			Translate.Clear();
			Translate.toLang = "fr";
			// Unknown text comes back unchanged at once and is queued for translation.
			Assert.Equal(new[] { "Hello", "Attack", "Nothing" }, new[] { "Hello", "Attack", "Nothing" }.Select(Translate.GetTranslate));
			// Replies fill the cache, and a text with no translation stays as it is.
			Assert.True(Until(() => Translate.GetTranslate("Nothing") == "Nothing" && Translate.GetTranslate("Attack") == "Attaque"));
			Assert.Equal("Bonjour", Translate.GetTranslate("Hello"));

			Translate.toLang = "es";
			// Changing the target language keeps cached entries.
			Assert.Equal("Bonjour", Translate.GetTranslate("Hello"));
			Translate.Remove("Hello");
			// Remove drops an entry, which is then asked for again in the current language.
			Assert.Equal("Hello", Translate.GetTranslate("Hello"));
			Assert.True(Until(() => Translate.GetTranslate("Hello") == "Hola"));

			// The text whose request is running is removed: the entry after it is still asked for.
			Translate.toLang = "fr";
			Translate.Clear();
			Translate.GetTranslate("Hello");
			Translate.GetTranslate("Attack");
			Translate.Remove("Hello");
			// The queue drains, so no request is left waiting.
			Assert.True(Until(() => Queued().Count == 0));
			Assert.Equal("Attaque", Translate.GetTranslate("Attack"));

			// The cache is cleared while a request runs: its reply is not cached.
			Translate.Clear();
			Translate.GetTranslate("Hello");
			Translate.Clear();
			Assert.True(Until(() => Translate.GetTranslate("Attack") == "Attaque"));
			Assert.Equal("Hello", Translate.GetTranslate("Hello"));
		}

		/// <summary>
		/// The private queue of texts waiting to be sent.
		/// </summary>
		private static Queue<string> Queued()
		{
			return (Queue<string>)typeof(Translate).GetField("toTranslate", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		}
	}
}

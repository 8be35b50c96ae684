/*
 * Checks that the native bridge components turn the string payloads sent to them into calls of
 * their static events. Each test hooks log handlers to the events, invokes the message methods
 * directly on fresh components and compares the log with the expected order. Payload parts are
 * joined by "|||". The first test saves, clears and afterwards restores every static non-public
 * delegate field of NativeManager, so handlers left by earlier tests neither answer nor are lost.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using Data;
using UnityEngine;
using Xunit;

namespace GameTests
{
	/// <summary>
	/// The native managers' callbacks as the Java and iOS sides send them.
	/// </summary>
	public class NativeCallbackTests
	{
		[Fact]
		public void NativeManagerRelaysThePlayPhoneCallbacks()
		{
			// Only this test's handlers listen (a store of an earlier test would answer too).
			FieldInfo[] events = typeof(NativeManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)).ToArray();
			object[] saved = events.Select(f => f.GetValue(null)).ToArray();
			// The fields are set to null so the events start empty, and the finally block puts the
			// saved delegates back even when an assertion fails.
			Array.ForEach(events, f => f.SetValue(null, null));
			try
			{
				RelayThePlayPhoneCallbacks();
			}
			finally
			{
				for (int i = 0; i < events.Length; i++)
				{
					events[i].SetValue(null, saved[i]);
				}
			}
		}

		private void RelayThePlayPhoneCallbacks()
		{
			List<string> log = new List<string>();
			NativeManager.onDirectSessionStatusChanged += s => log.Add("status " + s);
			NativeManager.onCheckoutVShopPackSuccess += id => log.Add("paid " + id);
			NativeManager.onCheckoutVShopPackFail += (code, msg) => log.Add("fail " + code + " " + msg);
			NativeManager.onSessionExecUICommandReceived += cmd => log.Add("ui " + cmd);
			NativeManager.onDashboardShown += () => log.Add("dashboard");
			NativeManager.onViewDoGoBack += () => log.Add("back");
			NativeManager.onSessionUserChanged += id => log.Add("user " + id);
			NativeManager.onDirectErrorOccurred += msg => log.Add("error " + msg);
			NativeManager.onAndroidPause += () => log.Add("pause");
			NativeManager.onAndroidResume += () => log.Add("resume");
			NativeManager n = new GameObject("NativeManager").AddComponent<NativeManager>();

			n.DirectSessionStatusChanged("50");
			// The success payload reaches its handler whole, with the transaction part still
			// joined.
			n.CheckoutVShopPackSuccess("point100|||t1");
			// A failure payload is split into a code and a message. An empty one gives code 0 and
			// "error", and a lone "-998" raises no event at all, as the expected list shows.
			n.CheckoutVShopPackFail("-999|||x");
			n.CheckoutVShopPackFail(string.Empty);
			n.CheckoutVShopPackFail("-998");
			n.SessionExecUICommandReceived("OnLoginScreenWait");
			n.DashboardShown(string.Empty);
			n.ViewDoGoBack(string.Empty);
			n.SessionUserChanged("10001");
			n.DirectErrorOccurred("lost");
			// Pause and resume are sent a null payload and still raise their events.
			n.AndroidPause(null);
			n.AndroidResume(null);

			Assert.Equal(new[] { "status 50", "paid point100|||t1", "fail -999 x", "fail 0 error", "ui OnLoginScreenWait", "dashboard",
				"back", "user 10001", "error lost", "pause", "resume" }, log);
		}

		[Fact]
		public void AccountManagersRelayTheirPayloads()
		{
			// The account is made, and fails off iOS, before the managers report, as at the game's start.
			Assert.False(AccountData.gameCenter.Logined);
			List<string> log = new List<string>();
			TwitterManager.onRequestSucess += (key, result) => log.Add("tw " + key + " " + result);
			TwitterManager.onRequestFailed += (key, result) => log.Add("tw fail " + key + " " + result);
			GameCenterManager.onAuthenticateSucess += (id, alias) => log.Add("gc " + id + " " + alias);
			GameCenterManager.onAuthenticateFailed += error => log.Add("gc fail " + error);
			// The log gives the count followed by the joined ids, so "friends 2a,b" means two ids.
			GameCenterManager.onRetrieveFriendsSucess += ids => log.Add("friends " + ids.Length + string.Join(",", ids));
			GameCenterManager.onGetFriendDatasSucess += datas => log.Add("datas " + string.Join(",", datas.Select(d => d.Key + "=" + d.Value)));
			FacebookManager.onGetMeSucess += result => log.Add("me " + result);
			FacebookManager.onDialogDidComplete += () => log.Add("dialog");
			TwitterManager tw = new GameObject("TwitterManager").AddComponent<TwitterManager>();
			GameCenterManager gc = new GameObject("GameCenterManager").AddComponent<GameCenterManager>();
			FacebookManager fb = new GameObject("FacebookManager").AddComponent<FacebookManager>();

			tw.requestSucceeded("k|||r");
			tw.requestFailed("k|||e");
			// An empty result after the separator arrives as an empty string.
			tw.requestSucceeded("k|||");
			tw.requestFailed("k|||");
			gc.authenticateSucess("id|||bob");
			Assert.True(AccountData.gameCenter.Logined);
			// An empty id is reported through the failure event as "Authenticate Failed" instead
			// of as a success.
			gc.authenticateSucess("|||bob");
			gc.retrieveFriendsSucess("a|||b");
			gc.retrieveFriendsSucess(string.Empty);
			// Entries are "key,value". The entry without a comma is dropped, and the later a,3
			// replaces a,1 while a keeps its first place, which gives a=3,b=2.
			gc.getFriendDatasSucess("a,1|||b,2|||c|||a,3");
			fb.getMeSucess("{}");
			fb.dialogDidComplete("x");
			// Off iOS, this reports "Not iOS" through the failure event and leaves the Game Center
			// account in the Failed state.
			GameCenterManager.authenticateLocalPlayer();

			Assert.Equal(new[] { "tw k r", "tw fail k e", "tw k ", "tw fail k ", "gc id bob", "gc fail Authenticate Failed", "friends 2a,b", "friends 0",
				"datas a=3,b=2", "me {}", "dialog", "gc fail Not iOS" }, log);
			Assert.Equal(GameCenter.State.Failed, AccountData.gameCenter.state);
		}
	}
}

/*
 * Checks the data layer's command traffic against this test's game server process: serial numbers
 * matching replies to requests, the command lock, readable error messages, a dropped connection
 * and the server clock. GameTest.Signal pauses, resumes and kills the server with Unix signals.
 * The last test points the game at a local socket that answers one request itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Data;
using Data.Classes;
using UnityEngine;
using Xunit;

namespace GameTests
{
	public class DataTests : GameTest
	{
		[Fact]
		public void RepliesCarryTheirRequestsSerialAndALockHoldsUntilItsReply()
		{
			EnterCity();
			Assert.True(WaitFor("Daily prize"));
			Dictionary<string, GameCmd> replies = new Dictionary<string, GameCmd>();
			GameData.gameData.OnSendCmdReturn += e => replies[e.serialNo] = e.cmd;
			// STOP freezes the server process, so both requests below stay unanswered until CONT.
			Signal("STOP");
			string heart = GameData.gameData.SendCmd(GameCmd.My_Heart);
			// A command sent without the lock flag leaves cmdLock clear.
			Assert.False(GameData.gameData.cmdLock);
			string hero = GameData.gameData.SendCmd(GameCmd.View_HeroInfo, true, 1);
			// A condition that is never true just runs 20 frames, and the lock still holds after
			// them.
			Until(() => false, 20);
			Assert.True(GameData.gameData.cmdLock);
			Signal("CONT");
			Assert.True(Until(() => replies.ContainsKey(hero) && replies.ContainsKey(heart)));
			// Each reply is keyed by its request's serial number, and the lock clears once its
			// reply is in.
			Assert.Equal((GameCmd.My_Heart, GameCmd.View_HeroInfo), (replies[heart], replies[hero]));
			Assert.False(GameData.gameData.cmdLock);
		}

		[Fact]
		public void ACommandErrorShowsTheServerMessageReadable()
		{
			EnterCity();
			Click("OK");
			// The Gas Plant (building 3) is not due for an hour.
			GameData.gameData.SendCmd(GameCmd.My_CityCollectRes, false, 1, 3);
			Assert.True(WaitFor("Nothing to collect yet.\nCome back later."));
		}

		[Fact]
		public void ADroppedConnectionStopsTheBattlesAndAFailedReentryGoesBackToLogin()
		{
			EnterCity();
			Click("OK");
			// KILL ends the server process, so later requests fail in transport.
			Signal("KILL");
			// Time for the battle check, which now fails in transport.
			EngineHost.Frame(11f);
			Assert.True(WaitFor("You have been disconnected from the server. Reconnecting..."));
			FieldInfo timer = typeof(Scene.War.BattleProcessor).GetField("timer", BindingFlags.Instance | BindingFlags.NonPublic);
			// The battle processor's private timer is stopped after the disconnect.
			Assert.False(((Core.Timer)timer.GetValue(Game.game.battleProcessor)).started);
			// Re-entry is tried only with a Cylero or Game Center login, which the Android build never has,
			// so its failure is handed to the game as the re-entry would report it.
			typeof(Game).GetMethod("HandleGameDatagameDataOnEnterGameFail", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(Game.game, new object[] { new GameEventArgs(GameCmd.My_Heart, "1", "Entry refused.", "0", null) });
			// The refusal replaces the reconnecting notice.
			Assert.True(Until(() => Shows("Entry refused.") && !Shows("Reconnecting")));
			Click("OK");
			Assert.True(Until(() => Game.game.scene is Scene.Login.LoginScene && !Shows("Entry refused.")));
		}

		[Fact]
		public void TimeUtilCountsFromTheServersClock()
		{
			StartGame();
			// A game server whose clock says 2000-01-01 00:00:00.
			TcpListener fake = new TcpListener(IPAddress.Loopback, 0);
			fake.Start();
			// Answers one connection: reads the request, then writes a fixed HTTP reply whose
			// Result carries the time.
			fake.AcceptSocketAsync().ContinueWith(t =>
			{
				using Socket s = t.Result;
				s.Receive(new byte[4096]);
				s.Send(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nConnection: close\r\n\r\n<Result code=\"0\" message=\"\" time=\"2000-01-01 00:00:00\"/>"));
			});
			// The game's server URL now points at the listener's port.
			GameData.gameData.gameServer = "http://127.0.0.1:" + ((IPEndPoint)fake.LocalEndpoint).Port;
			GameData.gameData.SendCmd(GameCmd.My_Heart);
			Assert.True(Until(() => GameData.gameData.ServerTime.Year == 2000));
			fake.Stop();
			// A minute past that time is 55 to 60 s away on the server clock, whatever the local
			// clock says. The margin covers the time spent since the reply.
			Assert.InRange(TimeUtil.getTimeRemaining(new DateTime(2000, 1, 1, 0, 1, 0)).TotalSeconds, 55, 60);
		}
	}
}

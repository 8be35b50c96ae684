using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests
{
	/// <summary>
	/// Each test gets its own game server stand-in (a process on a free port of 127.0.0.1), its own
	/// persistent data folder and a fresh scene built as the Player builds it, driven by the Player's
	/// commands.
	/// </summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly int port;
		protected readonly string dataPath;
		private Process server;

		protected GameTest()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			StartServer();
			dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("PLAYPHONE_USER_ID", null);
			EngineHost.SetHosts(new System.Collections.Generic.Dictionary<string, string>
			{
				{ "gameserver.example", "127.0.0.1:" + port },
				{ "ajax.googleapis.com", "127.0.0.1:" + port },
			});
		}

		/// <summary>
		/// (Re)starts this test's game server stand-in on its port, with its own world file if one is given.
		/// </summary>
		protected void StartServer(string world = null)
		{
			if (server != null)
			{
				server.Kill();
				server.WaitForExit();
			}
			server = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "GameServer.dll") + " --port " + port + " --test" + (world == null ? string.Empty : " --world " + world))
			{
				RedirectStandardOutput = true,
			});
			server.StandardOutput.ReadLine();
		}

		/// <summary>
		/// Starts the game as a fresh process would: static state of the game and the SDK stand-in is
		/// dropped, the scene is built and the login screen runs.
		/// </summary>
		protected void StartGame()
		{
			// Handlers of static events that objects of the last start added go; handlers of static methods,
			// which static constructors add once a process, stay. The accounts keep theirs.
			Type[] accounts = { typeof(FacebookManager), typeof(TwitterManager), typeof(GameCenterManager) };
			foreach (Type type in typeof(Game).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition && !accounts.Contains(t)))
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				{
					Delegate handlers = field.IsInitOnly ? null : field.GetValue(null) as Delegate;
					if (handlers != null)
					{
						field.SetValue(null, Delegate.Combine(handlers.GetInvocationList().Where(d => d.Method.IsStatic).ToArray()));
					}
				}
			}
			typeof(Scene.City.CityScene).GetField("preRoleID", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
			typeof(SaveData).GetField("_saveData", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			typeof(Game).Assembly.GetType("MyGUI.Share.ShareManager").GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			typeof(MessageBox).GetField("shown", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			Data.GameData.Dispose();
			EngineHost.Reset();
			EngineHost.SetPersistentDataPath(dataPath);
			Player.Program.CreateScene();
			// The city's singletons, which a fresh process makes when the city first uses them: after the
			// first frame has laid out the screen.
			SystemUI.SystemBtns.systemBtns = new SystemUI.SystemBtns();
			MyGUI.ChatUI.chatUI = new MyGUI.ChatUI();
		}

		/// <summary>
		/// Runs frames until the condition holds: at most the given number of frames, or with none
		/// given, as long as the servers' replies may take (15 s).
		/// </summary>
		protected bool Until(Func<bool> condition, int frames = 0)
		{
			Stopwatch watch = Stopwatch.StartNew();
			for (int i = 0; (frames > 0 ? i < frames : watch.ElapsedMilliseconds < 15000) && !condition(); i++)
			{
				EngineHost.Frame();
				Thread.Sleep(5);
			}
			return condition();
		}

		protected bool Shows(string text)
		{
			return EngineHost.Drawn.Any(c => c.text != null && c.text.Contains(text));
		}

		protected bool WaitFor(string text)
		{
			return Until(() => Shows(text));
		}

		protected void Run(string command)
		{
			Player.Program.Run(command);
		}

		/// <summary>
		/// Waits until a control with the text can be clicked (windows slide in first), then clicks it.
		/// </summary>
		protected void Click(string text)
		{
			Assert.True(Until(() => EngineHost.Drawn.Any(c => c.enabled && c.text == text && c.kind != "label" && c.kind != "box")), "no " + text);
			Run("click " + text);
		}

		/// <summary>
		/// Signs in through the dashboard (a user the device remembers goes to the server list by
		/// himself), picks the server, creates a role when asked to and waits for the city.
		/// </summary>
		protected void EnterCity(string userId = null, bool newRole = false)
		{
			Environment.SetEnvironmentVariable("PLAYPHONE_USER_ID", userId);
			StartGame();
			Assert.True(Until(() => PlayerPrefs.HasKey("serverList")));
			if (!File.Exists(Path.Combine(dataPath, "playphone_user.txt")))
			{
				Click("Login");
				Click("Enter Game");
			}
			Click("Stand-in Server");
			Click("OK");
			if (newRole)
			{
				// The race figures take taps once they have slid in, the name fields too.
				Assert.True(Until(() => { Run("tap 240 160"); return EngineHost.Drawn.Any(c => c.text == "Next >" && c.enabled); }, 50));
				Click("Next >");
				foreach (int i in new[] { 0, 1 })
				{
					Assert.True(Until(() => EngineHost.Drawn.Count(c => c.kind == "textfield" && c.enabled && c.rect.xMax == 450) == 2));
					Rect r = EngineHost.Drawn.Where(c => c.kind == "textfield").ElementAt(i).rect;
					Run("tap " + (int)r.center.x + " " + (int)r.center.y);
					Run("type " + (i == 0 ? "Newbie" : "Nest"));
				}
				Click("Complete >");
			}
			Assert.True(Until(() => Game.game.scene is Scene.City.CityScene && Data.GameData.gameData.Logined));
		}

		/// <summary>
		/// Sends a signal (STOP, CONT, KILL) to this test's game server stand-in.
		/// </summary>
		protected void Signal(string signal)
		{
			Process.Start("kill", "-" + signal + " " + server.Id).WaitForExit();
		}

		protected string Get(string path)
		{
			using (WebClient client = new WebClient())
			{
				return client.DownloadString("http://127.0.0.1:" + port + path);
			}
		}

		public void Dispose()
		{
			server.Kill();
			server.WaitForExit();
			if (Directory.Exists(dataPath))
			{
				Directory.Delete(dataPath, true);
			}
		}
	}
}

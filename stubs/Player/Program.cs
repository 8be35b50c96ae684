// Stand-in for the host: the phone and Unity's player loop. Builds what the game's scene holds, runs
// frames and reads commands from standard input, one per line (see Run).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		private const int SettleFrames = 2;

		public static int Main(string[] args)
		{
			Console.InputEncoding = System.Text.Encoding.UTF8;
			EngineHost.Reset();

			CreateScene();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (!Run(line.Trim()))
				{
					break;
				}
				Console.Out.Flush();
			}
			return 0;
		}

		// The scene: "Game" with the bgm source first, the sfx source second, then Game itself; the
		// native managers (their Awake renames the objects). Then the first frame.
		public static void CreateScene()
		{
			GameObject game = new GameObject("Game");
			game.AddComponent<AudioSource>();
			game.AddComponent<AudioSource>();
			game.AddComponent<Game>();
			new GameObject("NativeManager").AddComponent<NativeManager>();
			new GameObject("FacebookManager").AddComponent<FacebookManager>();
			new GameObject("TwitterManager").AddComponent<TwitterManager>();
			new GameObject("GameCenterManager").AddComponent<GameCenterManager>();

			Step();
		}

		// Runs one command line; false on quit.
		public static bool Run(string line)
		{
			if (line.Length == 0)
			{
				return true;
			}
			int space = line.IndexOf(' ');
			string cmd = space < 0 ? line : line.Substring(0, space);
			string rest = space < 0 ? string.Empty : line.Substring(space + 1);
			float[] n = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries)
				.Select(x => float.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : float.NaN).ToArray();
			switch (cmd)
			{
				case "quit":
					return false;
				case "screen":
					// As the phone's renderer: the stage's quads of the frame first (the stage is drawn under
					// the GUI), named by texture and the text they carry, then the GUI controls.
					foreach (Core.DrawBatch.Quad q in Core.DrawBatch.batch.flushed)
					{
						string name = q.texture == null ? string.Empty : q.texture.name;
						Print("sprite", q.text == null ? name : name + " " + q.text, q.rect, true);
					}
					foreach (DrawnControl c in EngineHost.Drawn)
					{
						Print(c.kind, c.text, c.rect, c.enabled);
					}
					return true;
				case "frames" when n.Length == 1 && n[0] >= 0:
					Frames((int)n[0]);
					return true;
				case "click":
					DrawnControl target = Find(rest, true) ?? Find(rest, false);
					if (target == null)
					{
						Console.WriteLine("not found: " + rest);
						return true;
					}
					Tap(target.rect.center.x, target.rect.center.y);
					break;
				case "tap" when n.Length == 2 && !n.Any(float.IsNaN):
					Tap(n[0], n[1]);
					break;
				case "drag" when n.Length == 4 && !n.Any(float.IsNaN):
					EngineHost.SetMouse(n[0], n[1], true);
					Step();
					for (int i = 1; i <= 5; i++)
					{
						EngineHost.SetMouse(n[0] + (n[2] - n[0]) * i / 5, n[1] + (n[3] - n[1]) * i / 5, true);
						Step();
					}
					EngineHost.SetMouse(n[2], n[3], false);
					Step();
					break;
				case "wheel" when n.Length == 1 && (n[0] == 1 || n[0] == -1):
					EngineHost.SetWheel(n[0]);
					Step();
					break;
				case "type" when rest.Length > 0:
					EngineHost.TypeText(rest);
					Step();
					break;
				default:
					Console.WriteLine("unknown command");
					return true;
			}
			Frames(SettleFrames);
			return true;
		}

		private static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Step();
			}
		}

		// One frame in real time, as a phone runs them, so that the servers' replies arrive between frames.
		private static void Step()
		{
			EngineHost.Frame();
			System.Threading.Thread.Sleep(33);
		}

		private static void Tap(float x, float y)
		{
			EngineHost.SetMouse(x, y, true);
			Step();
			EngineHost.SetMouse(x, y, false);
			Step();
		}

		// The last-drawn enabled clickable control whose text equals (else contains) the text.
		private static DrawnControl Find(string text, bool exact)
		{
			return EngineHost.Drawn.LastOrDefault(c => c.enabled && c.kind != "label" && c.kind != "box" && c.kind != "texture"
				&& (exact ? c.text == text : c.text.Contains(text)));
		}

		private static void Print(string kind, string text, Rect rect, bool enabled)
		{
			Console.WriteLine("{0} \"{1}\" {2},{3},{4},{5}{6}", kind, text.Replace("\n", "\\n"),
				F(rect.x), F(rect.y), F(rect.width), F(rect.height), enabled ? string.Empty : " (disabled)");
		}

		private static string F(float v)
		{
			return v.ToString("0.##", CultureInfo.InvariantCulture);
		}
	}
}

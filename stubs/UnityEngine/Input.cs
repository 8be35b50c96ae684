// Stand-in for the Unity engine: Input, Time, Screen and Application, all driven by EngineHost.
using System;
using System.IO;

namespace UnityEngine
{
	public struct Touch
	{
		public Vector2 position { get; set; }
	}

	public static class Input
	{
		// Set by EngineHost: screen pixels with Unity's origin (bottom left).
		internal static Vector3 mouse;
		internal static bool down, lastDown;
		internal static float wheel;
		internal static Vector2[] touches = new Vector2[0];

		public static Vector3 mousePosition { get { return mouse; } }

		/// <summary>
		/// Only the left button (0) is ever reported; right and middle always give false, unlike
		/// Unity.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && down; }

		public static float GetAxis(string axisName)
		{
			return axisName == "Mouse ScrollWheel" ? wheel : 0f;
		}

		public static int touchCount { get { return touches.Length; } }

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= touches.Length)
			{
				throw new ArgumentException("Index out of bounds.");
			}
			return new Touch { position = touches[index] };
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; } = 1f / 30f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;

		private static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 480;
		public static int height { get; internal set; } = 320;
	}

	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11
	}

	public static class Application
	{
		/// <summary>
		/// Always Android, whatever the machine, unlike Unity, which reports the platform it runs
		/// on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		internal static string persistentDataPathOverride;

		// UNITY_PERSISTENT_DATA_PATH, else "persistent" under the current directory; created on demand.
		public static string persistentDataPath
		{
			get
			{
				string path = persistentDataPathOverride ?? Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void OpenURL(string url)
		{
			// Only records the URL for EngineHost; nothing is opened, unlike Unity.
			EngineHost.OpenedUrls.Add(url);
		}
	}
}

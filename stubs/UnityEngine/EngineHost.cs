// Stand-in for the Unity engine: the player loop and the host's controls (input, screen, time,
// settings) and what a frame drew. Used by stubs/Player and by tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	// One control drawn by the last frame; rect is on the screen in pixels, top-left origin.
	public class DrawnControl
	{
		public string kind;		// label, box, button, toggle, grid, textfield, textarea, texture
		public string text;
		public Rect rect;
		public bool enabled;
		public bool on;			// toggle state, selected grid cell, focused text field
		public Color color;		// a styled label's text colour

		public override string ToString()
		{
			return string.Format("{0} \"{1}\" {2},{3},{4},{5}{6}{7}", kind, text, rect.x, rect.y, rect.width, rect.height,
				on ? " (on)" : string.Empty, enabled ? string.Empty : " (disabled)");
		}
	}

	public static class EngineHost
	{
		public static readonly List<DrawnControl> Drawn = new List<DrawnControl>();
		public static readonly List<string> OpenedUrls = new List<string>();

		// Null = Resources folder beside the running assembly.
		public static string ResourcesPath;

		internal static readonly StringBuilder typed = new StringBuilder();
		internal static Vector2 pressPosition;

		// The mouse in screen pixels, top-left origin.
		internal static Vector2 ScreenMouse { get { return new Vector2(Input.mouse.x, Screen.height - Input.mouse.y); } }

		// Null = the environment variable UNITY_PERSISTENT_DATA_PATH (or ./persistent). Drops PlayerPrefs' cache.
		public static void SetPersistentDataPath(string path)
		{
			Application.persistentDataPathOverride = path;
			PlayerPrefs.DropCache();
		}

		// host or host:port -> address (host:port); null = read UNITY_HOSTS again.
		public static void SetHosts(Dictionary<string, string> map)
		{
			WWW.SetHosts(map);
		}

		public static void Reset()
		{
			GameObject.all.Clear();
			MonoBehaviour.coroutines.Clear();
			com.unity3d.player.UnityPlayer.Clear();
			Camera.Reset();
			Drawn.Clear();
			OpenedUrls.Clear();
			typed.Clear();
			Input.mouse = Vector3.zero;
			Input.down = Input.lastDown = false;
			Input.wheel = 0f;
			Input.touches = new Vector2[0];
			pressPosition = Vector2.zero;
			Time.time = 0f;
			Time.deltaTime = 1f / 30f;
			Time.timeScale = 1f;
			PlayerPrefs.DropCache();
			GUI.BeginFrame(true);
			SetScreen(480, 320);
		}

		public static void SetScreen(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		// Screen pixels, top-left origin (as the Drawn rects).
		public static void SetMouse(float x, float y, bool down)
		{
			Input.mouse = new Vector3(x, Screen.height - y, 0f);
			if (down && !Input.lastDown)
			{
				pressPosition = new Vector2(x, y);
			}
			Input.down = down;
		}

		public static void SetWheel(float value)
		{
			Input.wheel = value;
		}

		// Touch positions in Unity's screen coordinates (bottom-left origin), as Input.GetTouch gives them.
		public static void SetTouches(params Vector2[] positions)
		{
			Input.touches = positions ?? new Vector2[0];
		}

		// Goes into the focused text field during the next frame ('\b' deletes the last character).
		public static void TypeText(string text)
		{
			typed.Append(text);
		}

		public static void Frame(float dt = 1f / 30f)
		{
			Time.deltaTime = dt;
			Time.time += dt;
			com.unity3d.player.UnityPlayer.Deliver();
			foreach (Component c in Components())
			{
				if (!c.started)
				{
					c.started = true;
					Messages.Invoke(c, "Start");
				}
			}
			foreach (Component c in Components())
			{
				Messages.Invoke(c, "Update");
			}
			foreach (Component c in Components())
			{
				Messages.Invoke(c, "FixedUpdate");
			}
			Drawn.Clear();
			GUI.BeginFrame(false);
			foreach (Component c in Components())
			{
				Messages.Invoke(c, "OnGUI");
			}
			GUI.EndFrame();
			MonoBehaviour.StepCoroutines();
			Input.lastDown = Input.down;
			Input.wheel = 0f;
			typed.Clear();
		}

		// Components in the order they were added, GameObjects in creation order (a snapshot).
		private static List<Component> Components()
		{
			return GameObject.all.ToArray().SelectMany(g => g.components.ToArray()).Where(c => !(c is Behaviour b) || b.enabled).ToList();
		}
	}
}

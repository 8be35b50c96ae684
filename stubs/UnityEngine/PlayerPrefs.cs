// Stand-in for the Unity engine: PlayerPrefs, kept in PlayerPrefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// Values are stored as JSON numbers (int, float) or strings; loaded lazily on first use.
		private static Dictionary<string, JsonElement> prefs;

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		private static Dictionary<string, JsonElement> Prefs
		{
			get
			{
				if (prefs == null)
				{
					prefs = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
						: new Dictionary<string, JsonElement>();
				}
				return prefs;
			}
		}

		// Drops the in-memory values, so the next use reloads from the file (a restart).
		internal static void DropCache()
		{
			prefs = null;
		}

		private static void Set(string key, object value)
		{
			Prefs[key] = JsonSerializer.SerializeToElement(value);
			Save();
		}

		public static int GetInt(string key, int defaultValue)
		{
			JsonElement e;
			return Prefs.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, string.Empty); }

		public static string GetString(string key, string defaultValue)
		{
			JsonElement e;
			return Prefs.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }

		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

		public static void Save()
		{
			if (prefs != null)
			{
				File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
			}
		}
	}
}

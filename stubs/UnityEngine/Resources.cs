// Stand-in for the Unity engine: assets (Object, Texture, Texture2D, AudioClip, Font, TextAsset) and
// Resources.Load, which reads the "Resources" folder beside the running assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }

		public override string ToString() { return (name ?? string.Empty) + " (" + GetType().FullName + ")"; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		// Takes the size from the PNG (or JPEG) header; false when the bytes are neither.
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ImageSize(data, out w, out h))
			{
				// On bytes that are neither format this keeps the old size, while Unity returns
				// false and replaces the texture with a small placeholder image.
				return false;
			}
			width = w;
			height = h;
			return true;
		}

		internal static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null)
			{
				return false;
			}
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return true;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				// JPEG: walk the segments to the first start-of-frame marker.
				int i = 2;
				while (i + 9 < d.Length && d[i] == 0xFF)
				{
					int marker = d[i + 1];
					int len = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return true;
					}
					i += 2 + len;
				}
				return true;
			}
			return false;
		}
	}

	public class AudioClip : Object { }

	public class Font : Object { }

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text { get { return bytes == null ? null : Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
	}

	public static class Resources
	{
		private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		internal static string Root
		{
			get { return EngineHost.ResourcesPath ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		public static Object Load(string path)
		{
			return Load(path, null);
		}

		// Missing, or not of the asked type -> null, as Unity.
		public static Object Load(string path, Type type)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			foreach (string file in Candidates(path.Replace('\\', '/')))
			{
				Object obj;
				lock (cache)
				{
					if (!cache.TryGetValue(file, out obj))
					{
						obj = LoadFile(file);
						cache[file] = obj;
					}
				}
				if (type == null || type.IsAssignableFrom(obj.GetType()))
				{
					return obj;
				}
			}
			return null;
		}

		// Drops the cache; what the game still holds stays alive with it.
		public static void UnloadUnusedAssets()
		{
			lock (cache)
			{
				cache.Clear();
			}
		}

		// Files named "path.*", exact case first, then ignoring case.
		private static IEnumerable<string> Candidates(string path)
		{
			string dirPart = Path.GetDirectoryName(path) ?? string.Empty;
			string baseName = Path.GetFileName(path);
			List<string> result = new List<string>();
			foreach (bool ignoreCase in new[] { false, true })
			{
				StringComparison cmp = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
				string dir = Root;
				foreach (string part in dirPart.Split('/', StringSplitOptions.RemoveEmptyEntries))
				{
					if (dir == null || !Directory.Exists(dir))
					{
						dir = null;
						break;
					}
					string next = Path.Combine(dir, part);
					if (!Directory.Exists(next) || ignoreCase)
					{
						next = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, cmp));
					}
					dir = next;
				}
				if (dir == null || !Directory.Exists(dir))
				{
					continue;
				}
				foreach (string f in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
				{
					if (string.Equals(Path.GetFileNameWithoutExtension(f), baseName, cmp) && !f.EndsWith(".meta") && !result.Contains(f))
					{
						result.Add(f);
					}
				}
			}
			return result;
		}

		private static Object LoadFile(string file)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".png":
				case ".jpg":
				case ".jpeg":
					Texture2D tex = new Texture2D(0, 0) { name = name };
					tex.LoadImage(File.ReadAllBytes(file));
					return tex;
				case ".ogg":
				case ".wav":
				case ".mp3":
					// The clip holds no samples and no length; the file's bytes are not read.
					return new AudioClip { name = name };
				case ".ttf":
				case ".otf":
				case ".fontsettings":
					return new Font { name = name };
				default:
					// Any other extension becomes a TextAsset with the raw bytes, where Unity
					// imports only certain text and binary extensions as TextAsset.
					return new TextAsset { name = name, bytes = File.ReadAllBytes(file) };
			}
		}
	}
}

// Stand-in for the Unity engine: WWW, a real HTTP GET. Hosts listed in UNITY_HOSTS
// ("name=127.0.0.1:8080,other=..."; comma or semicolon separated) are sent to that address instead.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		private static Dictionary<string, string> hosts;

		private volatile bool done;
		private byte[] data;
		private string err;
		private Texture2D tex;

		public string url { get; private set; }

		public WWW(string url)
		{
			this.url = url;
			Task.Run(() => Fetch(Redirect(url)));
		}

		// Null means "read UNITY_HOSTS again".
		internal static void SetHosts(Dictionary<string, string> map)
		{
			lock (client)
			{
				hosts = map == null ? null : new Dictionary<string, string>(map, StringComparer.OrdinalIgnoreCase);
			}
		}

		private static Dictionary<string, string> Hosts
		{
			get
			{
				lock (client)
				{
					if (hosts == null)
					{
						hosts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						string setting = Environment.GetEnvironmentVariable("UNITY_HOSTS") ?? string.Empty;
						foreach (string pair in setting.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
						{
							int eq = pair.IndexOf('=');
							if (eq > 0)
							{
								hosts[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
							}
						}
					}
					return hosts;
				}
			}
		}

		private static string Redirect(string url)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
			{
				return url;
			}
			string target;
			if (Hosts.TryGetValue(uri.Host + ":" + uri.Port, out target) || Hosts.TryGetValue(uri.Host, out target))
			{
				return "http://" + target + uri.PathAndQuery;
			}
			return url;
		}

		private async Task Fetch(string target)
		{
			try
			{
				using (HttpResponseMessage resp = await client.GetAsync(target))
				{
					data = await resp.Content.ReadAsByteArrayAsync();
					if (!resp.IsSuccessStatusCode)
					{
						err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				err = e is TaskCanceledException ? "Request timeout" : e.Message;
				data = new byte[0];
			}
			done = true;
		}

		public bool isDone { get { return done; } }

		public string error { get { return done ? err : null; } }

		public byte[] bytes { get { return done ? data : new byte[0]; } }

		public string text { get { return done ? Encoding.UTF8.GetString(data).TrimStart('\uFEFF') : string.Empty; } }

		public Texture2D texture
		{
			get
			{
				if (tex == null && done)
				{
					tex = new Texture2D(2, 2);
					tex.LoadImage(data);
				}
				return tex ?? new Texture2D(2, 2);
			}
		}

		/// <summary>
		/// Does nothing, so a request still running goes on to its end, unlike Unity, where Dispose
		/// aborts it.
		/// </summary>
		public void Dispose()
		{
		}

		// As Unity: form-urlencoded, spaces become '+'.
		public static string EscapeURL(string s)
		{
			return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+");
		}
	}
}

// Stand-in for the game's servers: the share server (server list, notice board, hot-sale offer), the
// translation service and the game server (game.ashx), one HTTP server on 127.0.0.1 (--port N, default
// 8080) around the World loaded from world.xml beside it (or the file --world names). /test/pay?tid=ID is
// served only when the tests start it with --test: it marks the PlayPhone transaction ID paid, so that
// My_AddPoint credits it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;

namespace GameServer
{
	/// <summary>
	/// Answers one request at a time, so the world needs no locking.
	/// </summary>
	public static class Program
	{
		private static bool test;

		public static void Main(string[] args)
		{
			int port = 8080;
			int i = Array.IndexOf(args, "--port");
			if (i >= 0 && i + 1 < args.Length)
			{
				port = int.Parse(args[i + 1]);
			}
			test = Array.IndexOf(args, "--test") >= 0;
			int w = Array.IndexOf(args, "--world");
			World world = new World(w >= 0 && w + 1 < args.Length ? args[w + 1] : Path.Combine(AppContext.BaseDirectory, "world.xml"));
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + "/");
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					Serve(world, context);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e);
					context.Response.StatusCode = 500;
				}
				context.Response.Close();
			}
		}

		private static void Serve(World world, HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			List<KeyValuePair<string, string>> query = Query(request.Url.Query);
			Func<string, string> q = name => query.Where(p => p.Key == name).Select(p => p.Value).FirstOrDefault() ?? string.Empty;
			Console.WriteLine(request.Url.PathAndQuery);
			switch (request.Url.AbsolutePath.ToLowerInvariant())
			{
				case "/game.ashx":
					List<string> a = query.Where(p => p.Key == "a").Select(p => p.Value).ToList();
					XElement result = world.Command(q("cmd"), q("uid"), a);
					Write(context, "text/xml", Encoding.UTF8.GetBytes(result.ToString(SaveOptions.DisableFormatting)));
					break;
				case "/share/list_android.aspx":
					Json(context, new { code = 1, serverList = new[] { new { name = world.ServerName, url = "http://" + request.Url.Authority } } });
					break;
				case "/share/notice_android.aspx":
					Json(context, new { code = 1, notice = world.Notices.Select(m => new { msg = m }).ToArray() });
					break;
				case "/event/event.ashx":
					XElement sale = world.HotSale();
					if (q("m") == "arg" && sale != null)
					{
						Json(context, new { code = 1, arg = new { key = (string)sale.Element("key"), EndTime = (string)sale.Element("EndTime"), type = (string)sale.Element("type") } });
					}
					else
					{
						Json(context, new { code = 0 });
					}
					break;
				case "/event/event.png":
					Write(context, "image/png", File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, world.HotSaleImage)));
					break;
				case "/ajax/services/language/translate":
					string langpair = q("langpair");
					string lang = langpair.Substring(langpair.IndexOf('|') + 1);
					Json(context, new { responseData = new { translatedText = world.Translate(q("q"), lang) }, responseDetails = (string)null, responseStatus = 200 });
					break;
				case "/test/pay" when test:
					world.Pay(q("tid"));
					Write(context, "text/plain", Encoding.UTF8.GetBytes("paid " + q("tid")));
					break;
				default:
					context.Response.StatusCode = 404;
					break;
			}
		}

		/// <summary>
		/// The query's name/value pairs in order, decoded as WWW.EscapeURL encodes them ("+" is a space).
		/// </summary>
		private static List<KeyValuePair<string, string>> Query(string query)
		{
			List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
			foreach (string pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string name = eq < 0 ? pair : pair.Substring(0, eq);
				string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
				list.Add(new KeyValuePair<string, string>(WebUtility.UrlDecode(name), WebUtility.UrlDecode(value)));
			}
			return list;
		}

		private static void Json(HttpListenerContext context, object value)
		{
			Write(context, "application/json", Encoding.UTF8.GetBytes(JsonSerializer.Serialize(value)));
		}

		private static void Write(HttpListenerContext context, string type, byte[] bytes)
		{
			context.Response.ContentType = type + (type.StartsWith("image") ? string.Empty : "; charset=utf-8");
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		}
	}
}

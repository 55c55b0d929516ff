// Stand-in for the game's own server: HTTP (the client's AES envelope) and STOMP over WebSocket on 127.0.0.1.
// Port: --port N, else env GAME_SERVER_PORT, else 5080. Tables come from the repo's Resources/ (--resources DIR to override);
// --tutorial N: the tutorial step new accounts start at (default 1, its first step; -1: tutorial done); --state FILE keeps the players across restarts.
// --version V: the client version the server wants (default the client's own; another one makes login answer 504, "update").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Threading;

namespace GameServer
{
	public static class Server
	{
		public static readonly object Lock = new object();
		public static readonly List<Player> Players = new List<Player>();
		static readonly Dictionary<string, Player> s_sessions = new Dictionary<string, Player>();
		static readonly Dictionary<string, string> s_routes = new Dictionary<string, string>();
		static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true, PreferredObjectCreationHandling = JsonObjectCreationHandling.Populate };
		static string s_stateFile;

		public static int Main(string[] args)
		{
			int port = 5080;
			int parsed;
			if (int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out parsed) && 0 < parsed)
			{
				port = parsed;
			}
			Tables.Root = Tables.FindRoot();
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
				if (args[i] == "--resources") Tables.Root = Path.GetFullPath(args[i + 1]);
				if (args[i] == "--tutorial") Handlers.NewTutorialId = int.Parse(args[i + 1]);
				if (args[i] == "--state") s_stateFile = Path.GetFullPath(args[i + 1]);
				if (args[i] == "--version") Handlers.GameVersion = args[i + 1];
			}
			foreach (FieldInfo field in typeof(Config).GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				if ((field.Name.StartsWith("URL_") || field.Name.StartsWith("URAL_")) && field.FieldType == typeof(string))
				{
					s_routes["/" + ((string)field.GetValue(null)).TrimStart('/')] = field.Name;
				}
			}
			if (s_stateFile != null && File.Exists(s_stateFile))
			{
				Players.AddRange(JsonSerializer.Deserialize<List<Player>>(File.ReadAllText(s_stateFile), s_json));
				Handlers.NextId = Players.Select(p => p.Id).DefaultIfEmpty(0).Max() + 1;
			}
			else
			{
				Handlers.SeedBots();
			}

			// .NET's own listener: the socket's path upgrades to the STOMP socket, every other request is answered.
			HttpListener http = new HttpListener();
			http.Prefixes.Add("http://127.0.0.1:" + port + "/");
			http.Start();
			string socketPath = new Uri(Config.BASE_WEBSOCKET_URL.Replace("ws://", "http://")).AbsolutePath;
			new Thread(() =>
			{
				while (http.IsListening)
				{
					HttpListenerContext context;
					try
					{
						context = http.GetContext();
					}
					catch (HttpListenerException)
					{
						break;
					}
					ThreadPool.QueueUserWorkItem(_ =>
					{
						if (context.Request.IsWebSocketRequest && context.Request.Url.AbsolutePath == socketPath) Stomp.Run(context).Wait();
						else Answer(context);
					});
				}
			}) { IsBackground = true }.Start();
			Console.WriteLine("GameServer listening on http://127.0.0.1:{0}/ (resources: {1}, {2} routes)", port, Tables.Root, s_routes.Count);

			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
			stop.WaitOne();
			http.Stop();
			return 0;
		}

		public static Player ById(int id)
		{
			return Players.FirstOrDefault(p => p.Id == id);
		}

		public static Player ByUsername(string username)
		{
			return Players.FirstOrDefault(p => p.Username == username);
		}

		static void Answer(HttpListenerContext e)
		{
			string path = e.Request.Url.AbsolutePath;
			byte[] reply;
			try
			{
				if (path.StartsWith("/static/"))
				{
					string file = Tables.FindFile(Uri.UnescapeDataString(path.Substring("/static/".Length)));
					if (file == null)
					{
						e.Response.StatusCode = 404;
						reply = Encoding.UTF8.GetBytes("not found");
					}
					else
					{
						reply = File.ReadAllBytes(file);
					}
				}
				else
				{
					string body;
					using (StreamReader reader = new StreamReader(e.Request.InputStream, Encoding.UTF8))
					{
						body = reader.ReadToEnd();
					}
					Match cookie = Regex.Match(e.Request.Headers["Cookie"] ?? string.Empty, "SESSION=([^;,\\s]+)");
					string setCookie;
					string json;
					lock (Lock)
					{
						json = Dispatch(path, Open(body), cookie.Success ? cookie.Groups[1].Value : null, out setCookie);
					}
					if (setCookie != null)
					{
						e.Response.AppendHeader("Set-Cookie", "SESSION=" + setCookie + "; Path=/");
					}
					reply = Encoding.UTF8.GetBytes(Convert.ToBase64String(Aes.Encrypt(Encoding.UTF8.GetBytes(json), Aes.Type.Default)));
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("GameServer: {0} failed: {1}", path, ex);
				e.Response.StatusCode = 500;
				reply = Encoding.UTF8.GetBytes(ex.Message);
			}
			e.Response.ContentType = "text/plain; charset=utf-8";
			// One request a connection: a kept-alive connection the listener has dropped would fail the client's next request.
			e.Response.KeepAlive = false;
			e.Response.ContentLength64 = reply.Length;
			e.Response.OutputStream.Write(reply, 0, reply.Length);
			e.Response.Close();
		}

		/// <summary>The request body: Base64 of the Aes (Default) envelope; plain JSON is taken as it is.</summary>
		static JSONObject Open(string body)
		{
			string text = body.Trim();
			try
			{
				byte[] plain;
				if (0 < text.Length && Aes.Decrypt(Convert.FromBase64String(text), Aes.Type.Default, out plain))
				{
					text = Encoding.UTF8.GetString(plain);
				}
			}
			catch (FormatException)
			{
			}
			JSONObject json = new JSONObject(text);
			return json.Data == null ? new JSONObject() : json;
		}

		static string Dispatch(string path, JSONObject request, string session, out string setCookie)
		{
			setCookie = null;
			string name;
			Call call = new Call { Request = request };
			if (!s_routes.TryGetValue(path, out name))
			{
				call.Success = 404;
				Console.WriteLine("GameServer: no route for {0}", path);
			}
			else if (name == "URL_USER_LOGIN" || name == "URL_CHECK_GUEST_LOGIN")
			{
				Handlers.Run(name, call);
				if (call.Player != null)
				{
					setCookie = Guid.NewGuid().ToString("N");
					s_sessions[setCookie] = call.Player;
				}
			}
			else if (session == null || !s_sessions.TryGetValue(session, out call.Player))
			{
				call.Success = 401;
			}
			else
			{
				Handlers.Run(name, call);
			}
			Console.WriteLine("GameServer: {0} -> {1}", path, call.Success);
			if (call.Player != null && call.Success == 1)
			{
				call.Player.LastVisit = DateTime.UtcNow;
			}
			if (s_stateFile != null && call.Success == 1)
			{
				File.WriteAllText(s_stateFile, JsonSerializer.Serialize(Players, s_json));
			}
			Dictionary<string, object> reply = new Dictionary<string, object> { { "success", call.Success }, { "timeStamp", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() } };
			if (call.Success == 1 || 0 < call.Result.Count)
			{
				reply["result"] = call.Result;
			}
			return MiniJSON.Json.Serialize(reply);
		}
	}

	public class Call
	{
		public Player Player;
		public JSONObject Request;
		public int Success = 1;
		public readonly Dictionary<string, object> Result = new Dictionary<string, object>();
		public readonly List<Dictionary<string, object>> Changes = new List<Dictionary<string, object>>();

		public void Fail(int code = 0)
		{
			Success = code;
		}
	}
}

namespace GameServer
{
	/// <summary>Request readers that give empty values for absent keys (JSONObject gives null).</summary>
	public static class RequestExtensions
	{
		public static string Text(this JSONObject json, string key)
		{
			return json.GetString(key) ?? string.Empty;
		}

		public static List<int> Ints(this JSONObject json, string key)
		{
			return json.GetIntList(key) ?? new List<int>();
		}

		public static List<JSONObject> Objects(this JSONObject json, string key)
		{
			return json.GetJSONList(key) ?? new List<JSONObject>();
		}
	}
}

// Server stand-in: the STOMP side of the game's chat/notice socket (.NET's WebSocket on the HttpListener, frames via StompHelper).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using StompHelper;

namespace GameServer
{
	public class Stomp
	{
		static readonly List<Stomp> s_open = new List<Stomp>();
		static readonly StompMessageSerializer s_serializer = new StompMessageSerializer();
		readonly Dictionary<string, string> m_subscriptions = new Dictionary<string, string>();
		WebSocket m_socket;
		Player m_player;
		int m_channel = 1;
		int m_messageId;

		/// <summary>Accepts the socket and reads its frames, one text message at a time, until either side closes it.</summary>
		public static async Task Run(HttpListenerContext context)
		{
			Stomp stomp = new Stomp { m_socket = (await context.AcceptWebSocketAsync(null)).WebSocket };
			lock (s_open) s_open.Add(stomp);
			byte[] buffer = new byte[8192];
			try
			{
				while (true)
				{
					MemoryStream data = new MemoryStream();
					WebSocketReceiveResult received;
					do
					{
						received = await stomp.m_socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
						data.Write(buffer, 0, received.Count);
					}
					while (!received.EndOfMessage);
					if (received.MessageType == WebSocketMessageType.Close)
					{
						if (stomp.m_socket.State == WebSocketState.CloseReceived)
						{
							await stomp.m_socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
						}
						break;
					}
					stomp.OnMessage(Encoding.UTF8.GetString(data.ToArray()));
				}
			}
			catch (WebSocketException)
			{
			}
			finally
			{
				lock (s_open) s_open.Remove(stomp);
				stomp.m_socket.Dispose();
			}
		}

		void Send(string text)
		{
			try
			{
				lock (m_socket)
				{
					m_socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
				}
			}
			catch (Exception e) when (e is AggregateException || e is ObjectDisposedException || e is WebSocketException)
			{
				// The socket closed meanwhile: the frame is dropped.
			}
		}

		void OnMessage(string text)
		{
			StompMessage frame = s_serializer.Deserialize(text);
			if (frame == null || frame.Command.Length == 0)
			{
				return;
			}
			Console.WriteLine("GameServer STOMP: {0} {1}", frame.Command, frame["destination"]);
			switch (frame.Command)
			{
				case "CONNECT":
				case "STOMP":
					StompMessage connected = new StompMessage("CONNECTED");
					connected["version"] = "1.2";
					connected["heart-beat"] = "0,0";
					Send(s_serializer.Serialize(connected));
					break;
				case "SUBSCRIBE":
					m_subscriptions[frame["destination"]] = frame["id"];
					break;
				case "UNSUBSCRIBE":
					foreach (string destination in m_subscriptions.Where(s => s.Value == frame["id"]).Select(s => s.Key).ToList())
					{
						m_subscriptions.Remove(destination);
					}
					break;
				case "SEND":
					OnSend(frame["destination"], new JSONObject(frame.Body));
					break;
				case "DISCONNECT":
					m_socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).Wait();
					break;
			}
		}

		void OnSend(string destination, JSONObject body)
		{
			if (destination == Config.STOMP_SEND_LOGIN)
			{
				lock (Server.Lock) m_player = Server.ByUsername(body.Text("username"));
				Deliver(Config.STOMP_SUBSCRIBE_ENTER, new Dictionary<string, object> { { "channel", m_channel }, { "login", m_player != null } });
			}
			else if (destination == Config.STOMP_SEND_CHANGE_CHANNEL)
			{
				m_channel = body.GetInt("channel");
				Deliver(Config.STOMP_SUBSCRIBE_ENTER, new Dictionary<string, object> { { "channel", m_channel } });
			}
			else if (destination == Config.STOMP_SEND_EMOTICON && m_player != null)
			{
				int enemy;
				int.TryParse(body.Text("enemyUserId"), out enemy);
				Dictionary<string, object> emoticon = new Dictionary<string, object> { { "emoticon", body.Text("emoticon") }, { "userId", m_player.Id.ToString() } };
				Deliver(Config.STOMP_SUBSCRIBE_EMOTICON_SEND, emoticon);
				ToPlayer(enemy, Config.STOMP_SUBSCRIBE_EMOTICON_RECEIVE, emoticon);
				Player other;
				lock (Server.Lock) other = Server.ById(enemy);
				if (other != null && other.Bot)
				{
					// A held rival answers with the same emoticon.
					Deliver(Config.STOMP_SUBSCRIBE_EMOTICON_RECEIVE, new Dictionary<string, object> { { "emoticon", body.Text("emoticon") }, { "userId", enemy.ToString() } });
				}
			}
		}

		void Deliver(string destination, Dictionary<string, object> body)
		{
			string id;
			if (!m_subscriptions.TryGetValue(destination, out id) || m_socket.State != WebSocketState.Open)
			{
				return;
			}
			StompMessage message = new StompMessage("MESSAGE", MiniJSON.Json.Serialize(body));
			message["destination"] = destination;
			message["subscription"] = id;
			message["message-id"] = (++m_messageId).ToString();
			message["content-type"] = "application/json";
			Send(s_serializer.Serialize(message));
		}

		/// <summary>A notice to one player's open sockets (no-op when the player has none).</summary>
		public static void ToPlayer(int playerId, string destination, Dictionary<string, object> body)
		{
			List<Stomp> open;
			lock (s_open) open = s_open.Where(s => s.m_player != null && s.m_player.Id == playerId).ToList();
			foreach (Stomp socket in open)
			{
				socket.Deliver(destination, body);
			}
		}

		public static void ToAll(string destination, Dictionary<string, object> body)
		{
			List<Stomp> open;
			lock (s_open) open = s_open.ToList();
			foreach (Stomp socket in open)
			{
				socket.Deliver(destination, body);
			}
		}
	}
}

/*
 * Maintains one STOMP-over-WebSocket connection for chat, notices, emoticons and common events.
 * The socket handlers only log, change status and turn frames into DDWebSocketMessage entries on a
 * locked static queue; Update drains that queue and dispatches to chat, popups and UI. Callers run
 * Init, then Connect, and once its callback reports success, Login. The shared status drives
 * reconnection, retrying five seconds after a close that follows a successful connect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Text;

using Lorneren;
using Facebook.Unity;

using WebSocketSharp;
using StompHelper;

/// <summary>
/// Pairs a queue command with its payload, whose runtime type depends on the command: bool for
/// Connected, int for ChangeChannel, StompMessage for MessageCallback, and the raw body string for
/// Noice, Emoticon and Common.
/// </summary>
public class DDWebSocketMessage : Nullable
{
	public DDWebSocket.QueueCommand command = DDWebSocket.QueueCommand.None;
	public object obj;
	public DDWebSocketMessage(DDWebSocket.QueueCommand command, object obj)
	{
		this.command = command;
		this.obj = obj;
	}
}

public class DDWebSocket : UI_Singleton<DDWebSocket>
{
	private WebSocket ws = new WebSocket(Config.BASE_WEBSOCKET_URL);
	/// <summary>
	/// Guards Init so the four socket handlers are attached only once; attaching them twice would
	/// deliver every event twice.
	/// </summary>
	private bool _init = false;

	private static StompMessageSerializer serializer = new StompMessageSerializer();
	/// <summary>
	/// Filled by the socket handlers and emptied by Update; every access is wrapped in
	/// lock(m_queue).
	/// </summary>
	private static Queue<DDWebSocketMessage> m_queue = new Queue<DDWebSocketMessage>();
	/// <summary>
	/// One-shot callback: Update calls it once and clears it, so later Connected entries are
	/// dropped until Connect sets a new one. m_messageCallback works the same way with Login.
	/// </summary>
	private static Action<bool> m_connectCallback = null;
	/// <summary>
	/// Connect marks a logged-in connection worth restoring, Reconnect asks Update to schedule a
	/// retry, Reconnecting marks a pending retry, and None disables automatic reconnection.
	/// </summary>
	private static Status m_status = Status.None;

	private static Action<StompMessage> m_messageCallback = null;

	public WebSocket socket { get { return ws; } }

	public enum Status
	{
		Connect,
		Reconnect,
		Reconnecting,
		None
	}

	public enum QueueCommand 
	{
		Connected, 
		Closed, 
		ChangeChannel,
		MessageCallback,
		Noice,
		Emoticon,
		Common,
		None
	}

	public WebSocketState GetWebSocketState()
	{
		return ws.ReadyState;
	}

	/// <summary>
	/// Must run before Connect; otherwise CONNECTED frames and errors are never queued and the
	/// connect callback never fires.
	/// </summary>
	public void Init()
	{
		if (!_init)
		{
			_init = true;

			ws.OnMessage += ws_OnMessage;
			ws.OnOpen += ws_OnOpen;
			ws.OnError += ws_OnError;
			ws.OnClose += ws_OnClose;
		}
	}

	void Start()
	{
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		DDWebSocketMessage msg = null;
		// At most one message is handled per frame, so a burst of frames is spread over several
		// frames.
		lock (m_queue)
		{
			if (0 < m_queue.Count)
				msg = m_queue.Dequeue();
		}
		if (null != msg)
		{

			if (QueueCommand.Connected == msg.command)
			{
				if (null != m_connectCallback)
				{
					m_connectCallback((bool)msg.obj);
					m_connectCallback = null;
				}
			}
			else if (QueueCommand.MessageCallback == msg.command)
			{
				if (null != m_messageCallback)
				{
					m_messageCallback((StompMessage)msg.obj);
					m_messageCallback = null;
				}
			}
			else if (QueueCommand.Noice == msg.command)
			{
				JSONObject json = new JSONObject((string)msg.obj);
				// The notice body holds a "key" list. Each entry's "type" is an integer string
				// cast to NoticeType, and which other fields are read depends on that type.
				var adds = json.GetJSONList("key");
				for (int i=0; i<adds.Count; i++)
				{
					JSONObject j = adds[i];
					NoticeType type = (NoticeType)int.Parse(j.GetString("type"));
					if (NoticeType.enchant == type)
					{
						UnitData data = DragonTable.GetData(int.Parse(j.GetString("id")));
						if (data)
						{
							int enchant = int.Parse(j.GetString("reinforcement"));
							string str = string.Format(LangPack.Get("NoticeEnchantSuccess"), j.GetString("fullName"), data.ChatColor, data.name, enchant);
							UI_Singleton<ChatUI>.Instance.Add(str);
							// The board is shown only for elemental units at exactly 10 or at 15
							// and above: reinforcement 12 goes to chat only, while 15 or 16 goes
							// to chat and board.
							if (data.Elemental != Elemental.None && (enchant == 10 || 15 <= enchant))
							{
								UI_Singleton<EnchantBoardManager>.Instance.Show(str);
							}
						}
					}else if (NoticeType.combineSuccess == type)
					{
						ItemData data = ItemTable.GetData(int.Parse(j.GetString("id")));
						string str = string.Format(LangPack.Get("NoticeCombineSuccess"), j.GetString("fullName"), data.ChatColor, data.name, j.GetString("name"));
						UI_Singleton<ChatUI>.Instance.Add(str);
					}else if(NoticeType.refreshMessage == type)
					{
						DDUser.Instance.ReGetMessage();
					}else if(NoticeType.inspectMessage == type)
					{
						List<string> list = j.GetList<string>("message");
						if(0 < list.Count)
						{
							// The message list holds one text per language, picked by the numeric
							// language code and wrapped in color tags for the chat.
							string str = string.Format("[ffffff][21ff31]{0}[-][-]", list[(int)LangPack.langCode]);
							UI_Singleton<ChatUI>.Instance.Add(str);
						}
					}else if(NoticeType.inspect == type)
					{
						DDUser.ShowReconnectPopup();
					}else if(NoticeType.enchantFailure == type)
					{
						UnitData data = DragonTable.GetData(int.Parse(j.GetString("id")));
						if (data)
						{
							int enchant = int.Parse(j.GetString("reinforcement"));
							// The failure text shows the reported reinforcement plus one, so 7
							// appears as 8.
							string str = string.Format(LangPack.Get("NoticeEnchantFail"), j.GetString("fullName"), data.ChatColor, data.name, enchant + 1);
							UI_Singleton<ChatUI>.Instance.Add(str);
						}
					}
				}
			}
			else if (QueueCommand.Emoticon == msg.command)
			{
				JSONObject json = new JSONObject((string)msg.obj);
				if (json != null)
				{
					EmoticonManager.Instance.onReceive(int.Parse(json.GetString("emoticon")));
				}
			}
			else if (QueueCommand.Common == msg.command)
			{
				JSONObject json = new JSONObject((string)msg.obj);
				if(json != null)
				{
					// friend lights the friend menu badge; pvpMatch hands the "result" object to
					// the PvP UI.
					commonNoticeType type = Util.Parse<commonNoticeType>(json.GetString("commonNoticeType"));
					if(commonNoticeType.friend == type)
					{
						UI_Singleton<GameLayer>.Instance.SetMenuBadge(ComposeMenuType.Firend,true);
					}
					else if(commonNoticeType.pvpMatch == type)
					{
						UI_Singleton<PvpUI>.Instance.OnRoomJoined(json.GetJSONObject("result"));
					}
				}
			}
		}

		// A close after connecting sets Reconnect. Switching to Reconnecting before Invoke keeps
		// later frames from scheduling a second retry while one is pending.
		if(m_status == Status.Reconnect)
		{
			m_status = Status.Reconnecting;
			// Invoke looks the method up by name, so renaming Reconnect breaks the retry.
			Invoke("Reconnect", 5.0f);
		}
	}

    public void Connect(Action<bool> connectCallback)
    {
        m_connectCallback = connectCallback;

		// ReadyState is checked right after Connect returns. Only an open socket gets the STOMP
		// CONNECT frame and Connect status, and the server's CONNECTED reply later reaches the
		// callback through Update. A failed retry returns to Reconnect, so Update schedules
		// another try.
		ws.Connect();
        UnityEngine.Debug.Log(ws.ReadyState.ToString());

       if (ws.ReadyState == WebSocketState.Open)
       {
            // 소켓 연결 CONNECT 보내기
			StompMessage message = new StompMessage("CONNECT");
			message["accept-version"] = "1.2";
			message["host"] = string.Empty;
            
			var s = serializer.Serialize(message);
            ws.Send(s);
			UnityEngine.Debug.Log(s);
			m_status = Status.Connect;
       }
		else if(m_status == Status.Reconnecting)
		{
			m_status = Status.Reconnect;
		}
    }
    public void Disconnect()
    {
		// Status is cleared before closing, so ws_OnClose does not treat this close as a dropped
		// connection.
		m_status = Status.None;
        ws.Close();
    }

	public static Status status { get { return m_status; } }

	/// <summary>
	/// Runs from Invoke; the status check makes it a no-op if Disconnect changed the status in the
	/// meantime.
	/// </summary>
	public void Reconnect()
	{
		if (m_status == Status.Reconnecting)
		{
			Connect(delegate(bool success)
			{
				if (success)
				{
					// After a successful reconnect, the subscriptions and login are sent again
					// with a callback that ignores the message.
					Login(delegate(StompMessage msg) {});
				}
				else
				{
					m_status = Status.Reconnect;
				}
			});
		}
	}

	/// <summary>
	/// Must follow the CONNECTED reply. It subscribes five destinations with ids sub-1 to sub-5,
	/// then sends the username stored under the platform ID key together with the device ID. The
	/// callback is set first, so the next MESSAGE handled by Update reaches it.
	/// </summary>
	public void Login(Action<StompMessage> callback)
	{
		m_messageCallback = callback;

		UnityEngine.Debug.Log("Socket Login");

		{
			// 소켓 연결 SUBSCRIBE로 채널 접속 보내기
			StompMessage message = new StompMessage("SUBSCRIBE");
			message["id"] = "sub-1";
			message["destination"] = Config.STOMP_SUBSCRIBE_ENTER;
			ws.Send(serializer.Serialize(message));
		}
		{
			// 소켓 연결 SUBSCRIBE로 알림 접속 보내기
			StompMessage message = new StompMessage("SUBSCRIBE");
			message["id"] = "sub-2";
			message["destination"] = Config.STOMP_SUBSCRIBE_NOTICE;
			ws.Send(serializer.Serialize(message));
		}
		{
			// 소켓 연결 SUBSCRIBE로 이모티콘 받기 보내기
			StompMessage message = new StompMessage("SUBSCRIBE");
			message["id"] = "sub-3";
			message["destination"] = Config.STOMP_SUBSCRIBE_EMOTICON_RECEIVE;
			ws.Send(serializer.Serialize(message));
		}
		{
			// 소켓 연결 SUBSCRIBE로 이모티콘 보내기 보내기
			StompMessage message = new StompMessage("SUBSCRIBE");
			message["id"] = "sub-4";
			message["destination"] = Config.STOMP_SUBSCRIBE_EMOTICON_SEND;
			ws.Send(serializer.Serialize(message));
		}
		{
			// 공통 알림이 받기
			StompMessage message = new StompMessage("SUBSCRIBE");
			message["id"] = "sub-5";
			message["destination"] = Config.STOMP_SUBSCRIBE_COMMON;
			ws.Send(serializer.Serialize(message));
		}
		{
			// 로그인 패킷 날리기
			string platformId = string.Empty;
			platformId = PlayerPrefs.GetString(DDUser.SAVE_PLATFORMID_KEY);
			StompMessage json = new StompMessage("SEND"
				, JSONObject.Serialize(new Dictionary<string, object>()
				{
					{ "username", platformId },
					{ "deviceId", DDUser.Instance.DeviceID }
				}));
			json["destination"] = Config.STOMP_SEND_LOGIN;

			UnityEngine.Debug.Log(serializer.Serialize(json));

			ws.Send(serializer.Serialize(json));
		}
	}

	public void ChangeChannel(int v)
	{
		StompMessage message = new StompMessage("SEND"
			, JSONObject.Serialize(new Dictionary<string, object>()
			{
				{ "channel", v }
			}));
		message["destination"] = Config.STOMP_SEND_CHANGE_CHANNEL;
		ws.Send(serializer.Serialize(message));
	}

	public void SendEmoticon(int v)
	{
		StompMessage message = new StompMessage("SEND"
			, JSONObject.Serialize(new Dictionary<string, object>()
			{
				{ "enemyUserId", Lorneren.BattleStage.Instance.recordManager.EnemyUserID.ToString() },
				{ "emoticon", v.ToString() }
			}));
		message["destination"] = Config.STOMP_SEND_EMOTICON;
		string s = serializer.Serialize(message);
		UnityEngine.Debug.Log(s);
		ws.Send(s);
	}

	private static void ws_OnOpen(System.Object sender, EventArgs e)
	{
		UnityEngine.Debug.Log(DateTime.Now.ToString() + " ws_OnOpen says: " + e.ToString());
	}

	private static void ws_OnClose(System.Object sender, CloseEventArgs e)
	{
		UnityEngine.Debug.Log(DateTime.Now.ToString() + " ws_OnClose says: " + e.ToString());
		// Only a close while in Connect status starts automatic reconnection; a close during None
		// or a pending retry leaves the status as it is.
		if (m_status == Status.Connect)
		{
			// 로그인 후 소켓 종료되었을때
			m_status = Status.Reconnect;
		}
	}

	private static void ws_OnMessage(System.Object sender, MessageEventArgs e)
	{
		UnityEngine.Debug.Log("-----------------------------");
		UnityEngine.Debug.Log(DateTime.Now.ToString() + " ws_OnMessage says: " + e.Data);

		StompMessage message = serializer.Deserialize(e.Data);

		// CONNECTED becomes Connected(true) for the connect callback. MESSAGE frames are routed by
		// their destination header to a queue command that carries the raw body, and every MESSAGE
		// is also queued whole for the login callback.
		if (null != message)
		{
			if (message.Command == "CONNECTED")
			{
				// 처음 연결이 완료된 때
				lock (m_queue) m_queue.Enqueue(new DDWebSocketMessage(QueueCommand.Connected, true));
			}
			else if (message.Command == "MESSAGE")
			{
				JSONObject json = new JSONObject(message.Body);
				{
					if (message.Headers.ContainsKey("destination"))
					{
						if (message.Headers["destination"].Equals(Config.STOMP_SUBSCRIBE_ENTER))
						{
							UnityEngine.Debug.Log("channel" + json.GetInt("channel"));
							lock (m_queue) m_queue.Enqueue(new DDWebSocketMessage(QueueCommand.ChangeChannel, (int)json.GetInt("channel")));
						}
						else if (message.Headers["destination"].Equals(Config.STOMP_SUBSCRIBE_NOTICE))
						{
							lock (m_queue) m_queue.Enqueue(new DDWebSocketMessage(QueueCommand.Noice, message.Body));
						}
						else if (message.Headers["destination"].Equals(Config.STOMP_SUBSCRIBE_EMOTICON_RECEIVE))
						{
							lock (m_queue) m_queue.Enqueue(new DDWebSocketMessage(QueueCommand.Emoticon, message.Body));
						}
						else if (message.Headers["destination"].Equals(Config.STOMP_SUBSCRIBE_COMMON))
						{
							lock (m_queue) m_queue.Enqueue(new DDWebSocketMessage(QueueCommand.Common, message.Body));
						}
					}
				}
				lock (m_queue) m_queue.Enqueue(new DDWebSocketMessage(QueueCommand.MessageCallback, message));
			}

			UnityEngine.Debug.Log(message);
		}
	}
	private static void ws_OnError(System.Object sender, WebSocketSharp.ErrorEventArgs e)
	{
		UnityEngine.Debug.Log(DateTime.Now.ToString() + " ws_OnError says: " + e.Message.ToString());
		// Any socket error queues Connected(false), which fails a pending connect callback; during
		// a retry, that callback then sets Reconnect for another try.
		lock (m_queue) m_queue.Enqueue(new DDWebSocketMessage(QueueCommand.Connected, false));
	}
}

/*
 * Static settings read by the rest of the client: store and server mode, base HTTP and WebSocket
 * addresses built from one host string, REST paths, STOMP destinations and fixed game numbers. The
 * test and BASE address fields begin equal to the real ones and are not readonly, so they can be
 * reassigned at run time. BETTING_STAKES is indexed by (int)BettingType, so its entries must
 * follow the order None, Gold, Diamond, giving stakes of 0, 1000 and 100.
 */
using System;

/// <summary>
/// Server addresses, REST paths, STOMP destinations and game constants. The server runs on this
/// machine; its port comes from the GAME_SERVER_PORT setting (5080 when unset).
/// </summary>
public static class Config
{
	/// <summary>
	/// Store names the store targets; store starts at gplay and can be reassigned at run time.
	/// </summary>
	public enum Store
	{
		gplay,
		App,
		oneStore,
	}

	public static bool isServer = true;
	public static Store store = Store.gplay;

	/// <summary>
	/// Both version strings are const, so the code that uses them compiles the value in directly.
	/// </summary>
	public const string CURRENT_GAME_VERSION = "1.0.0";
	public const string CURRENT_IOS_GUEST_VERSION = "1.0.0";

	/// <summary>
	/// Static fields are initialised in the order they are written, so SERVER_HOST must stay above
	/// the URL fields that read it. If it were moved below them, it would still be null when they
	/// are built, and the URLs would have no host.
	/// </summary>
	static readonly string SERVER_HOST = "127.0.0.1:" + ServerPort();
	public static string SERVER_REAL_URL = "http://" + SERVER_HOST + "/";
	public static string SERVER_REAL_WEBSOCKET_URL = "ws://" + SERVER_HOST + "/ws";
	/// <summary>
	/// These fields copy the real strings when the class is initialised; reassigning one later does
	/// not change the others.
	/// </summary>
	public static string SERVER_TEST_URL = SERVER_REAL_URL;
	public static string SERVER_TEST_WEBSOCKET_URL = SERVER_REAL_WEBSOCKET_URL;
	public static string BASE_URL = SERVER_REAL_URL;
	public static string BASE_WEBSOCKET_URL = SERVER_REAL_WEBSOCKET_URL;

	/// <summary>
	/// The environment variable is read only once, during static initialisation. A value such as
	/// 7000 is used as the port, while an unset, non-numeric, zero or negative value falls back to
	/// the default.
	/// </summary>
	static int ServerPort()
	{
		int port;
		if (int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port) && 0 < port)
		{
			return port;
		}
		return 5080;
	}

	/// <summary>
	/// REST paths have no leading slash, which matches the trailing slash of the base URLs; for
	/// example, the base URL followed by user/login.
	/// </summary>
	public const string URL_CHECK_GUEST_LOGIN = "user/guest";
	public const string URL_CHECK_SESSION = "user/session";
	public const string URL_USER_LOGIN = "user/login";
	public const string URL_USER_INFO = "user/info";
	public const string URL_USER_BUFF = "user/buff";
	public const string URL_SETUP = "user/setup";
	public const string URL_RESET = "user/reset";
	public const string URL_REVIEW = "user/review";
	public const string URL_TUTORIAL = "user/tutorial";
	public const string URL_WEALTH = "user/wealth";
	public const string URL_ATTEND = "user/attend";
	public const string URL_GET_RECORD = "user/record";
	public const string URL_USER_NICKNAME = "user/nickname";
	public const string URL_ADVERTISEMENT = "advertisement/view";
	public const string URL_EVENT_GET = "event/get";

	public const string URL_GET_INVENTORY = "inventory/get";
	public const string URL_INVENTORY_SLOT_COUNT = "inventory/slot/count";
	public const string URL_BUY_INVENTORY_SLOT = "inventory/slot/buy";
	public const string URL_BUY_INVENTORY_SLOT_PRICE = "inventory/slot/price";
	public const string URL_SYNC_ITEM = "inventory/sync";
	public const string URL_SYNC_SWAPSLOT = "inventory/swap";
	public const string URL_SELL = "inventory/sell";
	public const string URL_USE_ITEM = "item/use";
	public const string URL_USE_COMBINE = "item/combine";
	public const string URL_USE_MAKE = "item/make";
	public const string URAL_GET_QUICKSLOT = "quickslot/get";
	public const string URL_CHANGE_DRAGON_QUICK_SLOT = "quickslot/change";
	public const string URL_SET_QUICKSLOT = "quickslot/set";
	public const string URL_RELEASE_QUICKSLOT = "quickslot/release";

	public const string URL_GET_DRAGON_DISPOSITIONS = "dragon/slot/get";
	public const string URL_SET_DRAGON_SLOT = "dragon/slot/set";
	public const string URL_SET_DRAGON_SLOTS = "dragon/slots/set";
	public const string URL_RELEASE_DRAGON_SLOT = "dragon/slot/release";
	public const string URL_DRAGON_ENCHANT = "dragon/enchant";
	public const string URL_DRAGON_ASCEND = "dragon/ascend";
	public const string URL_DRAGON_COMBINE = "dragon/combine";
	public const string URL_DRAGON_UPGRADE = "dragon/upgrade";
	public const string URL_DRAGON_DEATH = "dragon/death";
	public const string URL_DRAGON_REVIVE = "dragon/revive";
	public const string URL_GET_COLLECT = "collect/get";
	public const string URL_COLLECT_REWARD = "collect/reward";

	public const string URL_SOUL_INFO = "soul/info";
	public const string URL_SOUL_DRAW = "soul/draw";
	public const string URL_SOUL_LEVELUP = "soul/levelup";
	public const string URL_SOUL_ENCHANT = "soul/enchant";
	public const string URL_SOUL_EVOLVE = "soul/evolve";
	public const string URL_SOUL_SACRIFICE = "soul/sacrifice";
	public const string URL_SOUL_EQUIP = "soul/equip";
	public const string URL_SOUL_UNEQUIP = "soul/unequip";

	public const string URL_STAGE_START = "stage/start";
	public const string URL_STAGE_END = "stage/end";
	public const string URL_STAGE_FINISH = "stage/finish";
	public const string URL_GAIN_REWARD_STAGE_QUEST = "stage/quest/reward";
	public const string URL_REFRESH_DUNGEON_TICKET = "dungeon/ticket";

	public const string URL_HIRE_INFO = "hire/info";
	public const string URL_HIRE_BUY = "hire/buy";
	public const string URL_HIRE_PERSUADE = "hire/persuade";
	public const string URL_HIRE_REFRESH = "hire/refresh";

	public const string URL_MESSAGE_GET = "message/get";
	public const string URL_MESSAGE_RECEIVE = "message/receive";
	public const string URL_MESSAGE_RECEIVE_ALL = "message/receive/all";

	public const string URL_PRODUCT_GET = "product/get";
	public const string URL_PRODUCT_BUY = "product/buy";
	public const string URL_PRODUCT_BUY_SUBPACKAGE = "product/buy/subpackage";

	public const string URL_RANKING_LOG = "ranking/log";
	public const string URL_RANKING_HISTORY = "ranking/history";
	public const string URL_RANKING_COLOSSEUM = "ranking/colosseum";
	public const string URL_RANKING_POWER = "ranking/power";
	public const string URL_RANKING_POWER_UPDATE = "ranking/power/update";
	public const string URL_RANKING_INFINITY_TOWER = "ranking/tower";
	public const string URL_PVP_SEARCH = "pvp/search";
	public const string URL_PVP_CREATE_ROOM = "pvp/room/create";
	public const string URL_PVP_JOIN_ROOM = "pvp/room/join";
	public const string URL_PVP_CANCEL_ROOM = "pvp/room/cancel";

	public const string URL_FRIEND_GET_LIST = "friend/list";
	public const string URL_FRIEND_GET_REQUEST_LIST = "friend/request/list";
	public const string URL_FRIEND_SUGGEST = "friend/suggest";
	public const string URL_FRIEND_FIND = "friend/find";
	public const string URL_FRIEND_REQUEST = "friend/request";
	public const string URL_FRIEND_ACCEPT = "friend/accept";
	public const string URL_FRIEND_DELETE = "friend/delete";
	public const string URL_FRIEND_INVITE = "friend/invite";
	public const string URL_FRIEND_SEND_POINT = "friend/point";

	/// <summary>
	/// STOMP destinations: SUBSCRIBE constants are listened on, and SEND constants are sent to.
	/// </summary>
	public const string STOMP_SUBSCRIBE_ENTER = "/topic/enter";
	public const string STOMP_SUBSCRIBE_NOTICE = "/user/queue/notice";
	public const string STOMP_SUBSCRIBE_EMOTICON_RECEIVE = "/user/queue/emoticon/receive";
	public const string STOMP_SUBSCRIBE_EMOTICON_SEND = "/user/queue/emoticon/send";
	public const string STOMP_SUBSCRIBE_COMMON = "/topic/common";
	public const string STOMP_SEND_LOGIN = "/app/login";
	public const string STOMP_SEND_CHANGE_CHANNEL = "/app/channel";
	public const string STOMP_SEND_EMOTICON = "/app/emoticon";

	public const int ADVERTISEMENT_DRAGON_ENCHANT_ID = 3;
	public const int ADVERTISEMENT_ITEM_COMBINE_ID = 4;
	public const int ADVERTISEMENT_HIRE_ID = 5;

	public const int ITEM_ID_EGG_PIECE = 1001;
	public const int ITEM_ID_DIVINE_STONE = 1002;

	/// <summary>
	/// Six aura animation names, at indexes 0 to 5.
	/// </summary>
	public static readonly string[] AURA_SPINE_ANIMATION_NAMES = { "aura_1", "aura_2", "aura_3", "aura_4", "aura_5", "aura_6" };
	/// <summary>
	/// Format for a stat plus its extra part: 120 and 30 give "120 (+30)".
	/// </summary>
	public const string UNIT_SPIRIT_EXTRA_STAT_FORMAT = "{0} (+{1})";

	public const float CHANGE_SLOT_DELAY_SEC = 0.5f;
	public const int GOLD_DUNGEON_TOWER_MIN_DISPOSITION_DRAGON_COUNT = 1;
	// The stake of each BettingType: gold for Gold, diamonds for Diamond.
	public static readonly int[] BETTING_STAKES = { 0, 1000, 100 };
	public const int SLEEP_MODE_FRAME = 10;
}

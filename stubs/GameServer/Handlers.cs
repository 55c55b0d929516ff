// Server stand-in: one handler per Config.URL_* name; each reply is computed from the request and the player's state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public static partial class Handlers
	{
		static readonly Dictionary<string, Action<Call>> s_handlers = new Dictionary<string, Action<Call>>
		{
			{ "URL_CHECK_GUEST_LOGIN", c => c.Result["enabled"] = c.Request.Text("version") == Config.CURRENT_IOS_GUEST_VERSION },
			{ "URL_USER_LOGIN", Login },
			{ "URL_USER_NICKNAME", Nickname },
			{ "URL_CHECK_SESSION", c => { } },
			{ "URL_SETUP", Setup },
			{ "URL_RESET", Reset },
			{ "URL_REVIEW", c => { if (!c.Player.Review) { c.Player.Review = true; c.Player.Diamond += 50; } } },
			{ "URL_TUTORIAL", c => c.Player.TutorialId = c.Request.GetInt("tutorialId") },
			{ "URL_USER_INFO", c => { c.Result["user"] = c.Player.UserJson(); c.Result["wealth"] = c.Player.WealthJson(); c.Result["ad"] = Tables.Rows("Advertisement").Select(r => (object)AdJson(c.Player, Tables.Id(r))).ToList(); } },
			{ "URL_WEALTH", c => c.Result["wealth"] = c.Player.WealthJson() },
			{ "URL_EVENT_GET", Events },
			{ "URL_USER_BUFF", Buffs },
			{ "URL_ATTEND", Attend },
			{ "URL_GET_RECORD", Record },
			{ "URL_ADVERTISEMENT", Advertisement },
			{ "URL_BUY_INVENTORY_SLOT_PRICE", c => SlotPrice(c.Player, c.Result) },
			{ "URL_INVENTORY_SLOT_COUNT", c => c.Result["slotCount"] = c.Player.SlotCount },
			{ "URL_BUY_INVENTORY_SLOT", BuySlot },
			{ "URL_GET_INVENTORY", c => c.Result["inventorys"] = c.Player.InventoryJson() },
			{ "URL_SYNC_ITEM", SyncItems },
			{ "URL_SYNC_SWAPSLOT", SyncSwap },
		};

		public static void Run(string name, Call call)
		{
			Action<Call> handler;
			if (!s_handlers.TryGetValue(name, out handler))
			{
				Console.WriteLine("GameServer: no handler for {0}", name);
				call.Fail(404);
				return;
			}
			Player p = call.Player;
			string wealth = p == null ? null : MiniJSON.Json.Serialize(p.WealthJson());
			string user = p == null ? null : MiniJSON.Json.Serialize(p.UserJson());
			handler(call);
			p = call.Player;
			if (p == null || call.Success != 1)
			{
				return;
			}
			string guided;
			if (s_tutorialRequests.TryGetValue(p.TutorialId, out guided) && guided == name)
			{
				p.TutorialId++;
			}
			if (0 < call.Changes.Count)
			{
				call.Result["inventorys"] = call.Changes.Cast<object>().ToList();
			}
			if (wealth != null && wealth != MiniJSON.Json.Serialize(p.WealthJson()))
			{
				call.Result["wealth"] = p.WealthJson();
			}
			if (user != null && user != MiniJSON.Json.Serialize(p.UserJson()) && !call.Result.ContainsKey("user"))
			{
				call.Result["user"] = p.UserJson();
			}
		}

		// The request each tutorial step guides (TutorialTouchGuidePopup.onClick; steps 12 and 20 watch a stage to its end):
		// while the player is at that step, the request moves it on. The client moves the other steps with URL_TUTORIAL.
		static readonly Dictionary<int, string> s_tutorialRequests = new Dictionary<int, string>
		{
			{ 1, "URL_USE_ITEM" }, { 2, "URL_SET_DRAGON_SLOT" }, { 4, "URL_DRAGON_ENCHANT" }, { 5, "URL_SET_DRAGON_SLOT" }, { 7, "URL_DRAGON_ENCHANT" },
			{ 8, "URL_DRAGON_ENCHANT" }, { 9, "URL_DRAGON_ENCHANT" }, { 10, "URL_DRAGON_ENCHANT" }, { 11, "URL_SET_DRAGON_SLOT" }, { 12, "URL_STAGE_END" },
			{ 17, "URL_SET_QUICKSLOT" }, { 20, "URL_STAGE_END" }, { 23, "URL_SET_QUICKSLOT" }, { 31, "URL_SET_DRAGON_SLOTS" }, { 37, "URL_PVP_SEARCH" },
		};

		static void Add(Dictionary<string, Action<Call>> more)
		{
			foreach (KeyValuePair<string, Action<Call>> pair in more)
			{
				s_handlers[pair.Key] = pair.Value;
			}
		}

		static Handlers()
		{
			Add(Dragons);
			Add(Items);
			Add(Souls);
			Add(Social);
			Add(Shop);
		}

		/// <summary>Answers a request that can't be met: success 0 and a message the dispatcher shows.</summary>
		static void Refuse(Call c, string message)
		{
			c.Fail(0);
			c.Result["message"] = message;
		}

		// ---- accounts ----

		public static int NextId = 1;
		public static int NewTutorialId = 1;
		public static string GameVersion = Config.CURRENT_GAME_VERSION;

		static Player NewPlayer(string username, string userType)
		{
			Player p = new Player { Id = NextId++, Username = username, UserType = userType, StageId = Rules.FirstStageId, TutorialId = NewTutorialId };
			List<Dictionary<string, object>> dragons = Tables.Rows("Dragon").Where(r => Tables.Int(r, "EggID") > 0).OrderBy(r => Tables.Int(r, "Grade")).Take(2).ToList(); // egg rows are only the looks of a dragon below enchant 4
			if (dragons.Count < 2)
			{
				dragons = Tables.Rows("Dragon").Take(2).ToList();
			}
			int slot = 0;
			foreach (Dictionary<string, object> row in dragons)
			{
				p.Collects[Tables.Id(row)] = 0;
				foreach (Inv dragon in p.Add("dragon", Tables.Id(row), 1))
				{
					dragon.New = false;
					p.CurrentDragonSlots[slot++] = dragon.Key;
				}
			}
			Dictionary<string, object> potion = Tables.Rows("Item").FirstOrDefault(r => Tables.Bool(r, "QuickSlot"));
			if (potion != null)
			{
				foreach (Inv item in p.Add("item", Tables.Id(potion), 10))
				{
					item.New = false;
					p.ItemSlots[0] = item.Key;
				}
			}
			if (0 < ItemIdOfType("Enchant"))
			{
				p.Add("item", ItemIdOfType("Enchant"), 5).ForEach(scroll => scroll.New = false);
			}
			if (0 < NewTutorialId)
			{
				// What the tutorial's rows point at: a supply box (slot 5), three dragons to place and enchant (6-8), attack potions (9),
				// three dragon eggs to hatch (10); scrolls and gold for its five enchants.
				p.Add("item", ItemIdOfType("LuckyBox"), 1);
				for (int i = 0; i < 3; i++)
				{
					p.Add("dragon", Tables.Id(dragons[i % dragons.Count]), 1);
				}
				p.Add("item", ItemIdOfType("SkillUseConsumable"), 5);
				p.Add("item", ItemIdOfType("DragonEgg"), 3);
				p.Add("item", ItemIdOfType("Enchant"), 5);
				p.Gold += 5000;
			}
			p.Mails.Add(new Mail { Id = 1, TakeType = MessageTakeType.diamond, TakeNumber = 100, Text = "Welcome" });
			p.Mails.Add(new Mail { Id = 2, TakeType = MessageTakeType.item, TakeId = 1001, TakeNumber = 10, Text = "Welcome" });
			p.Mails.Add(new Mail { Id = 3, TakeType = MessageTakeType.ad, TakeId = 2, TakeNumber = 50, Text = "Welcome" });
			// Starter gifts {takeType, id, number, enchant}: shards to sell, a recipe and its materials, three +4 copies to fuse,
			// a +4 zimon dragon and its stat crystals, resurrection scrolls, supply boxes, charms to combine, gold.
			int[][] gifts = { new[] { 2, 121, 10, 0 }, new[] { 2, 501, 1, 0 }, new[] { 2, 1001, 10, 0 }, new[] { 2, 111, 4, 0 }, new[] { 3, 101, 3, 4 },
				new[] { 3, 106, 1, 4 }, new[] { 2, 601, 3, 0 }, new[] { 2, 102, 2, 0 }, new[] { 2, 302, 3, 0 }, new[] { 2, 401, 6, 0 }, new[] { 0, 0, 20000, 0 } };
			foreach (int[] g in gifts)
			{
				p.Mails.Add(new Mail { Id = p.Mails.Count + 1, TakeType = (MessageTakeType)g[0], TakeId = g[1], TakeNumber = g[2], Reinforcement = g[3], Text = "Gift" });
			}
			Server.Players.Add(p);
			return p;
		}

		/// <summary>Other players the server holds from the start (for rankings, friends and PvP).</summary>
		public static void SeedBots()
		{
			for (int i = 1; i <= 3; i++)
			{
				Player bot = NewPlayer("bot" + i, "guest");
				bot.Bot = true;
				bot.Nickname = "Rival" + i;
				foreach (int id in bot.Collects.Keys.ToList()) bot.Collects[id] = 4 * i;
				bot.Level = 5 * i;
				bot.PvpPoint = 900 + 100 * i;
				bot.Win = 3 * i;
				bot.Lose = 4 - i;
				bot.TowerWave = 10 * i;
				bot.TowerScore = 1000 * i;
				bot.TotalWave = 20 * i;
			}
		}

		static void Login(Call c)
		{
			string username = c.Request.Text("username");
			string userType = c.Request.Text("userType");
			if (c.Request.Text("version") != GameVersion)
			{
				c.Fail(504);
				return;
			}
			if (string.IsNullOrEmpty(username))
			{
				Refuse(c, "username missing");
				return;
			}
			Player p = Server.Players.FirstOrDefault(x => !x.Bot && x.Username == username && x.UserType == userType);
			if (p == null)
			{
				p = NewPlayer(username, userType);
				p.FriendRequests.UnionWith(Server.Players.Where(x => x.Bot).Take(1).Select(x => x.Id));
			}
			c.Player = p;
			p.AwayMinutes = (int)(DateTime.UtcNow - p.LastVisit).TotalMinutes;
			c.Result["login"] = string.IsNullOrEmpty(p.Nickname) ? 0 : 1;
		}

		static void Nickname(Call c)
		{
			string name = c.Request.Text("fullName").Trim();
			if (name.Length == 0 || 12 < name.Length)
			{
				Refuse(c, "NicknameEmpty");
			}
			else if (Server.Players.Any(x => x != c.Player && x.Nickname == name))
			{
				Refuse(c, "NicknameDuplicate");
			}
			else
			{
				c.Player.Nickname = name;
				c.Result["user"] = c.Player.UserJson();
			}
		}

		static void Setup(Call c)
		{
			if (c.Request.Get("lang") != null)
			{
				c.Player.Lang = c.Request.Text("lang");
			}
			if (c.Request.Get("push") != null)
			{
				c.Player.Push = c.Request.GetBoolean("push");
			}
			c.Result["push"] = c.Player.Push;
			c.Result["lang"] = c.Player.Lang;
		}

		static void Reset(Call c)
		{
			Server.Players.Remove(c.Player);
			foreach (Player other in Server.Players)
			{
				other.Friends.Remove(c.Player.Id);
				other.FriendRequests.Remove(c.Player.Id);
			}
		}

		static void Events(Call c)
		{
			DateTime now = DateTime.UtcNow;
			c.Result["events"] = Tables.Rows("Event", "events").Select(r => (object)new Dictionary<string, object>
			{
				{ "id", Tables.Id(r) }, { "type", Tables.Str(r, "Type", "type") }, { "data", Tables.Str(r, "Data", "data") }, { "values", Tables.Str(r, "Values", "values") },
				{ "rate", Tables.Int(r, "Rate", "rate") }, { "startTime", Player.Date(now.AddDays(-1)) }, { "endTime", Player.Date(now.AddDays(6)) },
			}).ToList();
		}

		static void Buffs(Call c)
		{
			Dictionary<string, object> buff = new Dictionary<string, object>();
			Player p = c.Player;
			foreach (KeyValuePair<string, KeyValuePair<int, DateTime>> active in p.Buffs.Where(b => DateTime.UtcNow < b.Value.Value))
			{
				buff[active.Key] = new Dictionary<string, object> { { "value", active.Value.Key }, { "endTime", Player.Date(active.Value.Value) } };
			}
			c.Result["buff"] = buff;
			List<object> teamBuff = new List<object>();
			HashSet<int> placed = new HashSet<int>(p.CurrentDragonSlots.Values.Select(k => p.Find("dragon", k)).Where(d => d != null).Select(d => d.Id));
			foreach (Dictionary<string, object> row in Tables.Rows("TeamBuff"))
			{
				List<int> need = Tables.Ints(row, "DragonIds", "Dragons", "DragonID");
				if (0 < need.Count && need.All(placed.Contains))
				{
					teamBuff.Add(Tables.Id(row));
				}
			}
			c.Result["teamBuff"] = teamBuff;
		}

		static void Attend(Call c)
		{
			Player p = c.Player;
			DateTime today = DateTime.UtcNow.Date;
			if (0 < p.AwayMinutes)
			{
				// The connect bonus for the minutes since the last visit: 10 gold a minute, an egg piece an hour, a scroll every 4 hours.
				int away = p.AwayMinutes;
				p.AwayMinutes = 0;
				c.Result["duration"] = away;
				c.Result["bonusGold"] = 10 * away;
				c.Result["bonusWhiteEgg"] = away / 60;
				c.Result["bonusEnchantScroll"] = away / 240;
				Grant(c, MessageTakeType.gold, 0, 10 * away, 0);
				if (60 <= away) Grant(c, MessageTakeType.item, Config.ITEM_ID_EGG_PIECE, away / 60, 0);
				if (240 <= away) Grant(c, MessageTakeType.item, ItemIdOfType("Enchant"), away / 240, 0);
			}
			if (p.LastAttend < today)
			{
				// The day of a streak of days in a row, from 1 again after a missed day or the table's last day.
				List<Dictionary<string, object>> rows = Tables.Rows("Attendance");
				p.AttendanceCount = p.LastAttend == today.AddDays(-1) && p.AttendanceCount < rows.Count ? p.AttendanceCount + 1 : 1;
				p.LastAttend = today;
				if (0 < rows.Count)
				{
					Dictionary<string, object> row = rows[p.AttendanceCount - 1];
					MessageTakeType type;
					if (!Enum.TryParse(Tables.Str(row, "RewardType"), true, out type))
					{
						type = (MessageTakeType)Tables.Int(row, "RewardType");
					}
					Grant(c, type, Tables.Int(row, "RewardId"), Math.Max(1, Tables.Int(row, "RewardValue")), Tables.Int(row, "Reinforcement"));
				}
				// Only the day's first visit shows the attendance (the client shows it for a count above 0).
				c.Result["attendanceCount"] = p.AttendanceCount;
			}
		}

		static void Record(Call c)
		{
			Player p = c.Player;
			c.Result["record"] = new Dictionary<string, object>
			{
				{ "fullName", p.Nickname }, { "level", p.Level }, { "totalWave", p.TotalWave }, { "pvpWinCount", p.Win }, { "pvpLoseCount", p.Lose },
				{ "maxEnchant", p.Inventory.Where(i => i.Type == "dragon").Select(i => i.Enchant).DefaultIfEmpty(0).Max() },
				{ "dragonCount", p.Inventory.Count(i => i.Type == "dragon") },
			};
		}

		static void Advertisement(Call c)
		{
			Player p = c.Player;
			int id = c.Request.GetInt("advertisementId");
			Dictionary<string, object> row = Tables.Row("Advertisement", id);
			if (row == null)
			{
				Refuse(c, "unknown advertisement");
				return;
			}
			int limit = Tables.Int(row, "limitCount");
			int views = ViewsToday(p, id);
			if (0 < limit && limit <= views)
			{
				Refuse(c, "AdvertisementLimit");
				return;
			}
			if (p.AdDates.ContainsKey(id) && DateTime.UtcNow < p.AdDates[id].AddMinutes(Tables.Int(row, "CoolTime")))
			{
				Refuse(c, "AdvertisementCoolTime");
				return;
			}
			p.AdViews[id] = views + 1;
			p.AdDates[id] = DateTime.UtcNow;
			if (Tables.Str(row, "Type") == "Enchant")
			{
				p.EnchantRateUpTicket++;
			}
			else if (0 < Tables.Int(row, "RewardId"))
			{
				Grant(c, MessageTakeType.item, Tables.Int(row, "RewardId"), Math.Max(1, Tables.Int(row, "RewardValue")), 0);
			}
			c.Result["ad"] = new List<object> { new Dictionary<string, object> { { "id", id }, { "viewCount", views + 1 }, { "lastViewDate", Player.Date(DateTime.UtcNow) } } };
		}

		/// <summary>An ad's viewing counters (the client's Lorneren.Advertisement); lastViewDate only once viewed.</summary>
		static Dictionary<string, object> AdJson(Player p, int id)
		{
			Dictionary<string, object> json = new Dictionary<string, object> { { "id", id }, { "viewCount", ViewsToday(p, id) } };
			if (p.AdDates.ContainsKey(id)) json["lastViewDate"] = Player.Date(p.AdDates[id]);
			return json;
		}

		/// <summary>The views of an ad counted today: the daily limit starts again on a new (UTC) day.</summary>
		static int ViewsToday(Player p, int id)
		{
			int views;
			p.AdViews.TryGetValue(id, out views);
			return p.AdDates.ContainsKey(id) && p.AdDates[id].Date < DateTime.UtcNow.Date ? 0 : views;
		}

		static void SlotPrice(Player p, Dictionary<string, object> result)
		{
			int bought = (p.SlotCount - Player.StartSlots) / 4;
			result["cost"] = 30 + 5 * bought;
			result["nextCost"] = 30 + 5 * bought;
			result["isMax"] = 200 <= p.SlotCount;
			result["costType"] = MessageTakeType.diamond.ToString();
		}

		static void BuySlot(Call c)
		{
			Player p = c.Player;
			int bought = (p.SlotCount - Player.StartSlots) / 4;
			if (200 <= p.SlotCount || !p.Pay(PriceType.diamond, 30 + 5 * bought))
			{
				Refuse(c, "LackDiaDesc");
				return;
			}
			p.SlotCount += 4;
			c.Result["slotCount"] = p.SlotCount;
			SlotPrice(p, c.Result);
		}

		/// <summary>The client's counts of synchronised (battle-used) items: only decreases are taken.</summary>
		static void SyncItems(Call c)
		{
			foreach (JSONObject entry in c.Request.Objects("items"))
			{
				Inv item = c.Player.Find("item", entry.GetInt("hasItemId"));
				if (item != null && entry.GetInt("count") < item.Count)
				{
					item.Count = Math.Max(0, entry.GetInt("count"));
					if (item.Count == 0)
					{
						c.Player.Remove(item);
					}
				}
			}
		}

		static void SyncSwap(Call c)
		{
			string[] types = { "dragon", "item", "soul" };
			foreach (JSONObject entry in c.Request.Objects("swapInfo"))
			{
				int type = entry.GetInt("type");
				Inv inv = 0 <= type && type < 3 ? c.Player.Find(types[type], entry.GetInt("key")) : null;
				if (inv != null)
				{
					inv.Slot = entry.GetInt("slotIndex");
				}
			}
		}

		/// <summary>Puts a reward into the player's state and the reply (gold/diamond/tickets to wealth, items and dragons to inventory).</summary>
		public static void Grant(Call c, MessageTakeType type, int id, int value, int enchant)
		{
			Player p = c.Player;
			switch (type)
			{
				case MessageTakeType.gold: p.Gold += value; break;
				case MessageTakeType.diamond:
				case MessageTakeType.ad: p.Diamond += value; break;
				case MessageTakeType.interviewTicket: p.InterviewTicket += value; break;
				case MessageTakeType.goldStageTicket: p.GoldStageTicket += value; break;
				case MessageTakeType.infiniteTowerTicket: p.TowerTicket += value; break;
				case MessageTakeType.item:
					foreach (Inv item in p.Add("item", id, Math.Max(1, value))) c.Changes.Add(p.Json(item));
					break;
				case MessageTakeType.dragon:
				case MessageTakeType.fixedDragon:
				case MessageTakeType.recipeDragon:
				case MessageTakeType.gachaEgg:
					for (int i = 0; i < Math.Max(1, value); i++)
					{
						foreach (Inv dragon in p.Add("dragon", id, 1))
						{
							while (dragon.Enchant < enchant) Rules.EnchantUp(dragon);
							c.Changes.Add(p.Json(dragon));
						}
					}
					// An obtained dragon enters the collection at its enchant.
					int collected;
					if (!p.Collects.TryGetValue(id, out collected) || collected < enchant)
					{
						p.Collects[id] = enchant;
						object collects;
						if (!c.Result.TryGetValue("dragonCollects", out collects)) c.Result["dragonCollects"] = collects = new List<object>();
						((List<object>)collects).Add(CollectJson(p, id));
					}
					break;
			}
		}
	}
}

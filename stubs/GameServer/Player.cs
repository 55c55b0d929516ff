// Server stand-in: one player's state and the JSON the client's dispatcher (DDWWW) reads from it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Serialization;

namespace GameServer
{
	public class Inv
	{
		public string Type;
		public int Key, Id, Count = 1, Slot;
		public int Enchant, Hp, Attack, Defence, GoldRevive;
		public float Accuracy, Evasion, Skill, Fixed, AttackSpeed;
		public readonly Dictionary<string, int> StatLevels = new Dictionary<string, int>();
		public string Status = "alive";
		public int Level = 1, Exp, ExpPoint, Point;
		public string Stats = string.Empty;
		public bool New;
		public int CapturedStageId = -1;
		public DateTime ReviveAt;
		public readonly Dictionary<int, int> Souls = new Dictionary<int, int>();
	}

	public class Mail
	{
		public int Id, TakeId, TakeNumber, Reinforcement;
		public MessageTakeType TakeType;
		public string Text = string.Empty;
		public DateTime Created = DateTime.UtcNow;

		/// <summary>A mail is kept 30 days (its dateEnd); after that it leaves the mailbox.</summary>
		[JsonIgnore]
		public DateTime End { get { return Created.AddDays(30); } }

		[JsonIgnore]
		public bool Kept { get { return DateTime.UtcNow < End; } }
	}

	public class HireOffer
	{
		public int Id, Index, DragonId, Reinforcement, Price, Persuade = 2;
		public bool Hired;
	}

	public class Player
	{
		public int Id;
		public string Username, UserType, Nickname = string.Empty, Lang = "en";
		public bool Bot, Review, Push = true;
		public int Level = 1, StageId, TotalWave, Wave, TutorialId = -1, WinningStreak, TowerWave, TowerScore;
		public long Exp, Gold = 5000, Diamond = 100;
		public int InterviewTicket = 3, GoldStageTicket = 1, TowerTicket = 1, EnchantRateUpTicket;
		public DateTime LastTicket = DateTime.UtcNow;
		// A new account's inventory slots: room for the starter gifts besides what play brings in.
		public const int StartSlots = 40;
		public int SlotCount = StartSlots, NextKey = 1;
		public readonly List<Inv> Inventory = new List<Inv>();
		public int DragonQuick = 1, ItemQuick = 1;
		public readonly Dictionary<int, Dictionary<int, int>> DragonSlots = new Dictionary<int, Dictionary<int, int>>();
		public readonly Dictionary<int, int> ItemSlots = new Dictionary<int, int>();
		public readonly List<Mail> Mails = new List<Mail>();
		public readonly Dictionary<int, int> ProductBuys = new Dictionary<int, int>();
		public readonly Dictionary<int, DateTime> ProductDates = new Dictionary<int, DateTime>();
		public readonly Dictionary<int, KeyValuePair<int, DateTime>> Subscriptions = new Dictionary<int, KeyValuePair<int, DateTime>>();
		public readonly List<HireOffer> Hires = new List<HireOffer>();
		public readonly Dictionary<int, int> Collects = new Dictionary<int, int>();
		public readonly HashSet<string> CollectRewards = new HashSet<string>();
		public readonly Dictionary<int, int> AdViews = new Dictionary<int, int>();
		public readonly Dictionary<int, DateTime> AdDates = new Dictionary<int, DateTime>();
		public readonly HashSet<int> Friends = new HashSet<int>();
		public readonly HashSet<int> FriendRequests = new HashSet<int>();
		public readonly Dictionary<int, DateTime> FriendPointSent = new Dictionary<int, DateTime>();
		public int AttendanceCount, CaptureDragonId;
		public DateTime LastAttend = DateTime.MinValue, LastVisit = DateTime.UtcNow;
		[JsonIgnore]
		public int AwayMinutes;
		public int PvpPoint = 1000, Win, Lose, BestRank = int.MaxValue, LastPvpLogId;
		public string LastPvpResult = string.Empty;
		[JsonIgnore]
		public readonly List<Dictionary<string, object>> Monsters = new List<Dictionary<string, object>>();
		public readonly Dictionary<int, int> Kills = new Dictionary<int, int>();
		public readonly Dictionary<string, KeyValuePair<int, DateTime>> Buffs = new Dictionary<string, KeyValuePair<int, DateTime>>();
		[JsonIgnore]
		public readonly List<Dictionary<string, object>> PvpLogs = new List<Dictionary<string, object>>();
		[JsonIgnore]
		public readonly Dictionary<int, Dictionary<string, object>> PvpTeams = new Dictionary<int, Dictionary<string, object>>();

		[JsonIgnore]
		public Dictionary<int, int> CurrentDragonSlots
		{
			get
			{
				Dictionary<int, int> slots;
				if (!DragonSlots.TryGetValue(DragonQuick, out slots))
				{
					DragonSlots[DragonQuick] = slots = new Dictionary<int, int>();
				}
				return slots;
			}
		}

		public Inv Find(string type, int key)
		{
			return Inventory.FirstOrDefault(i => i.Type == type && i.Key == key);
		}

		public int Count(string type, int id)
		{
			return Inventory.Where(i => i.Type == type && i.Id == id).Sum(i => i.Count);
		}

		int FreeSlot()
		{
			for (int slot = 1; slot <= SlotCount; slot++)
			{
				if (!Inventory.Any(i => i.Slot == slot))
				{
					return slot;
				}
			}
			return -1;
		}

		/// <summary>Adds to inventory (items stack to 999); returns the touched entries, empty when the inventory is full.</summary>
		public List<Inv> Add(string type, int id, int count)
		{
			List<Inv> touched = new List<Inv>();
			if (type == "item")
			{
				foreach (Inv stack in Inventory.Where(i => i.Type == "item" && i.Id == id && i.Count < 999))
				{
					int add = Math.Min(count, 999 - stack.Count);
					stack.Count += add;
					count -= add;
					touched.Add(stack);
					if (count <= 0)
					{
						return touched;
					}
				}
			}
			while (0 < count)
			{
				int slot = FreeSlot();
				if (slot < 0)
				{
					break;
				}
				Inv inv = new Inv { Type = type, Id = id, Key = NextKey++, Slot = slot, New = true };
				inv.Count = type == "item" ? Math.Min(count, 999) : 1;
				count -= inv.Count;
				if (type == "soul")
				{
					inv.Stats = Rules.SoulStats(id);
				}
				Inventory.Add(inv);
				touched.Add(inv);
			}
			return touched;
		}

		/// <summary>Takes count of item id from the last stacks backwards; false (nothing taken) if not enough.</summary>
		public bool Take(int id, int count, List<Dictionary<string, object>> changes)
		{
			if (Count("item", id) < count)
			{
				return false;
			}
			foreach (Inv stack in Inventory.Where(i => i.Type == "item" && i.Id == id).Reverse().ToList())
			{
				int take = Math.Min(count, stack.Count);
				stack.Count -= take;
				count -= take;
				changes.Add(stack.Count <= 0 ? Remove(stack) : Json(stack));
				if (count <= 0)
				{
					break;
				}
			}
			return true;
		}

		public Dictionary<string, object> Remove(Inv inv)
		{
			Inventory.Remove(inv);
			foreach (Dictionary<int, int> slots in DragonSlots.Values)
			{
				foreach (int slot in slots.Where(s => s.Value == inv.Key && inv.Type == "dragon").Select(s => s.Key).ToList())
				{
					slots.Remove(slot);
				}
			}
			foreach (int slot in ItemSlots.Where(s => s.Value == inv.Key && inv.Type == "item").Select(s => s.Key).ToList())
			{
				ItemSlots.Remove(slot);
			}
			return new Dictionary<string, object> { { "isDel", true }, { "inventorySlotIndex", inv.Slot } };
		}

		public bool Pay(PriceType type, long price)
		{
			if (price < 0 || (type == PriceType.gold ? Gold : Diamond) < price)
			{
				return false;
			}
			if (type == PriceType.gold)
			{
				Gold -= price;
			}
			else
			{
				Diamond -= price;
			}
			return true;
		}

		public static string Date(DateTime time)
		{
			return time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		public Dictionary<string, object> Json(Inv inv)
		{
			Dictionary<string, object> json = new Dictionary<string, object> { { "type", inv.Type }, { "inventorySlotIndex", inv.Slot }, { "new", inv.New } };
			if (inv.Type == "item")
			{
				json["hasItemId"] = inv.Key;
				json["itemId"] = inv.Id;
				json["count"] = inv.Count;
			}
			else if (inv.Type == "dragon")
			{
				json["hasDragonId"] = inv.Key;
				json["dragonId"] = inv.Id;
				json["reinforcement"] = inv.Enchant;
				json["hp"] = inv.Hp;
				json["attack"] = inv.Attack;
				json["defence"] = inv.Defence;
				json["accuracy"] = inv.Accuracy;
				json["evasion"] = inv.Evasion;
				json["skillActicationChance"] = inv.Skill;
				json["fixedDamage"] = inv.Fixed;
				json["attackSpeed"] = inv.AttackSpeed;
				foreach (KeyValuePair<string, int> level in inv.StatLevels)
				{
					json[level.Key] = level.Value;
				}
				json["goldReviveCount"] = inv.GoldRevive;
				json["dragonStatus"] = inv.Status;
				if (inv.Status == "dead") json["reviveTime"] = Date(inv.ReviveAt);
				json["equippedSouls"] = inv.Souls.Select(s => (object)new Dictionary<string, object> { { "orderNumber", s.Key }, { "hasSoulId", s.Value } }).ToList();
				if (0 < inv.CapturedStageId)
				{
					json["capturedStageId"] = inv.CapturedStageId;
					json["capturedTime"] = Date(DateTime.UtcNow);
				}
			}
			else
			{
				json["hasSoulId"] = inv.Key;
				json["soulId"] = inv.Id;
				json["level"] = inv.Level;
				json["exp"] = inv.Exp;
				json["expPoint"] = inv.ExpPoint;
				json["reinforcement"] = inv.Enchant;
				json["point"] = inv.Point;
				json["stats"] = inv.Stats;
			}
			return json;
		}

		public List<object> InventoryJson()
		{
			List<object> list = Inventory.Select(i => (object)Json(i)).ToList();
			foreach (Inv inv in Inventory)
			{
				inv.New = false;
			}
			return list;
		}

		public Dictionary<string, object> WealthJson()
		{
			return new Dictionary<string, object>
			{
				{ "gold", Gold }, { "diamond", Diamond }, { "interviewTicket", InterviewTicket }, { "lastGetTicketTime", Date(LastTicket) },
				{ "goldStageTicket", GoldStageTicket }, { "goldStageRefreshCost", 50 }, { "infiniteTowerTicket", TowerTicket },
				{ "infiniteTowerRefreshCost", 50 }, { "enchantRateUpTicket", EnchantRateUpTicket },
			};
		}

		public Dictionary<string, object> UserJson()
		{
			return new Dictionary<string, object>
			{
				{ "id", Id }, { "fullName", Nickname }, { "level", Level }, { "exp", Exp }, { "currentStageId", StageId }, { "totalWave", TotalWave },
				{ "tutorialId", TutorialId }, { "review", Review }, { "tier", Tier }, { "winningStreak", WinningStreak }, { "infiniteTowerWave", TowerWave },
			};
		}

		public List<object> DragonSlotsJson(bool all)
		{
			List<object> list = new List<object>();
			foreach (KeyValuePair<int, Dictionary<int, int>> set in DragonSlots)
			{
				if (all || set.Key == DragonQuick)
				{
					foreach (KeyValuePair<int, int> slot in set.Value)
					{
						list.Add(new Dictionary<string, object> { { "slotIndex", slot.Key }, { "hasDragonId", slot.Value }, { "quickNumber", set.Key } });
					}
				}
			}
			return list;
		}

		public List<object> ItemSlotsJson()
		{
			return ItemSlots.Select(s => (object)new Dictionary<string, object> { { "slotIndex", s.Key }, { "hasItemId", s.Value } }).ToList();
		}

		public Dictionary<string, object> MailJson(Mail mail)
		{
			return new Dictionary<string, object>
			{
				{ "id", mail.Id }, { "takeType", mail.TakeType.ToString() }, { "takeId", mail.TakeId }, { "takeNumber", mail.TakeNumber },
				{ "reinforcement", mail.Reinforcement }, { "text", mail.Text }, { "textEng", mail.Text }, { "textChiT", mail.Text }, { "dateCreated", Date(mail.Created) },
				{ "dateEnd", Date(mail.End) },
			};
		}

		[JsonIgnore]
		public float Power
		{
			get { return CurrentDragonSlots.Values.Select(k => Find("dragon", k)).Where(d => d != null).Sum(d => Rules.DragonPower(d)); }
		}

		/// <summary>The PvpTier row of the colosseum rank: a plain Range is a rank, "n%" the top n % of the ranked players.</summary>
		[JsonIgnore]
		public int Tier
		{
			get
			{
				List<Player> ranked = Handlers.Ranked(p => p.PvpPoint);
				int rank = ranked.IndexOf(this) + 1;
				foreach (Dictionary<string, object> row in Tables.Rows("PvpTier"))
				{
					string range = Tables.Str(row, "Range");
					if (0 < rank && (range.EndsWith("%") ? 100.0 * rank / ranked.Count <= double.Parse(range.TrimEnd('%'), CultureInfo.InvariantCulture) : rank <= int.Parse(range)))
					{
						return Tables.Id(row);
					}
				}
				return Tables.Rows("PvpTier").Select(r => Tables.Id(r)).DefaultIfEmpty(1).Max();
			}
		}

		public Dictionary<string, object> RankingJson(int rank)
		{
			return new Dictionary<string, object>
			{
				{ "userId", Id }, { "rank", rank }, { "level", Level }, { "fullName", Nickname }, { "pvpPoint", PvpPoint }, { "winCount", Win }, { "loseCount", Lose },
				{ "winningRate", Win + Lose == 0 ? 0f : 100f * Win / (Win + Lose) }, { "tier", Tier }, { "battleAbility", Power }, { "score", (float)TowerScore },
				{ "wave", TowerWave }, { "lastPvpLogId", LastPvpLogId }, { "pvpResult", LastPvpResult },
			};
		}

		public Dictionary<string, object> FriendJson(int id)
		{
			Player other = Server.ById(id);
			return new Dictionary<string, object>
			{
				{ "id", id }, { "userId", id }, { "fullName", other.Nickname }, { "level", other.Level }, { "tier", other.Tier },
				{ "lastLogin", Date(DateTime.UtcNow) }, { "lastFriendShip", Date(FriendPointSent.ContainsKey(id) ? FriendPointSent[id] : DateTime.MinValue) },
			};
		}
	}
}

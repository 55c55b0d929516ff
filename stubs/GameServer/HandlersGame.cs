// Server stand-in: dragons, stage waves, items and spirits (souls).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public static partial class Handlers
	{
		const int QuestTarget = 3;
		// The client's Unit.REVIVAL_SEC and RevivalPopup's prices.
		const int ReviveSeconds = 28800, ReviveCash = 10, ReviveGold = 1000;

		static Inv Dragon(Call c, string key = "hasDragonId")
		{
			Inv dragon = c.Player.Find("dragon", c.Request.GetInt(key));
			if (dragon == null)
			{
				Refuse(c, "unknown dragon");
			}
			return dragon;
		}

		static Dictionary<string, object> SlotJson(int slot, int key, int quick, bool del = false)
		{
			Dictionary<string, object> json = new Dictionary<string, object> { { "slotIndex", slot }, { "quickNumber", quick } };
			if (del) json["isDel"] = true; else json["hasDragonId"] = key;
			return json;
		}

		static int ItemIdOfType(string itemType)
		{
			return Tables.Id(Tables.Rows("Item").FirstOrDefault(r => string.Equals(Tables.Str(r, "ItemType"), itemType, StringComparison.OrdinalIgnoreCase)));
		}

		static List<object> Quests(Player p)
		{
			List<object> list = new List<object>();
			// Quests are shown and paid on the normal stages only, not in a dungeon or the tower.
			if (Rules.StageType(p.StageId) != "None") return list;
			foreach (int monsterId in Rules.MakeWave(p.StageId, 1).Select(m => (int)m["monsterId"]).Distinct().Take(3))
			{
				int kills;
				p.Kills.TryGetValue(monsterId, out kills);
				list.Add(new Dictionary<string, object> { { "monsterId", monsterId }, { "count", QuestTarget }, { "success", QuestTarget <= kills }, { "rewardGold", 100 * p.StageId } });
			}
			return list;
		}

		static Dictionary<string, object> BattleInfo(Player p, Dictionary<string, object> reward)
		{
			p.Monsters.Clear();
			p.Monsters.AddRange(Rules.MakeWave(p.StageId, p.Wave));
			Dictionary<string, object> info = new Dictionary<string, object> { { "wave", p.Wave }, { "stageId", p.StageId }, { "monsters", p.Monsters.Cast<object>().ToList() }, { "quests", Quests(p) } };
			if (reward != null) info["reward"] = reward;
			// A wild dragon shows up every second wave of a normal stage while the player holds a capture item.
			p.CaptureDragonId = 0;
			List<Dictionary<string, object>> wild = Tables.Rows("Dragon").Where(r => Tables.Str(r, "Elemental") != "Egg").ToList();
			if (p.Wave % 2 == 0 && Rules.StageType(p.StageId) == "None" && 0 < p.Count("item", ItemIdOfType("Capture")) && 0 < wild.Count)
			{
				info["captureDragonId"] = p.CaptureDragonId = Tables.Id(wild[Tables.Random(0, wild.Count)]);
			}
			return info;
		}

		static readonly Dictionary<string, Action<Call>> Dragons = new Dictionary<string, Action<Call>>
		{
			{ "URL_GET_DRAGON_DISPOSITIONS", c =>
				{
					c.Result["dragonSlotQuickNumber"] = c.Player.DragonQuick;
					c.Result["dragonSlots"] = c.Player.DragonSlotsJson(false);
					c.Result["allDragonSlots"] = c.Player.DragonSlotsJson(true);
				} },
			{ "URL_SET_DRAGON_SLOT", c =>
				{
					Inv dragon = Dragon(c);
					int slot = c.Request.GetInt("slotIndex");
					if (dragon == null) return;
					if (slot < 0 || 10 <= slot) { Refuse(c, "bad slot"); return; }
					Dictionary<int, int> slots = c.Player.CurrentDragonSlots;
					List<object> changes = new List<object>();
					foreach (int old in slots.Where(s => s.Value == dragon.Key && s.Key != slot).Select(s => s.Key).ToList())
					{
						slots.Remove(old);
						changes.Add(SlotJson(old, 0, c.Player.DragonQuick, true));
					}
					slots[slot] = dragon.Key;
					changes.Add(SlotJson(slot, dragon.Key, c.Player.DragonQuick));
					c.Result["dragonSlots"] = changes;
				} },
			{ "URL_SET_DRAGON_SLOTS", c =>
				{
					Dictionary<int, int> slots = c.Player.CurrentDragonSlots;
					List<object> changes = new List<object>();
					foreach (int key in c.Request.Ints("hasDragonIds"))
					{
						int free = Enumerable.Range(0, 10).FirstOrDefault(i => !slots.ContainsKey(i), -1);
						if (free < 0 || c.Player.Find("dragon", key) == null || slots.ContainsValue(key)) continue;
						slots[free] = key;
						changes.Add(SlotJson(free, key, c.Player.DragonQuick));
					}
					c.Result["dragonSlots"] = changes;
				} },
			{ "URL_RELEASE_DRAGON_SLOT", c =>
				{
					Inv dragon = Dragon(c);
					if (dragon == null) return;
					Dictionary<int, int> slots = c.Player.CurrentDragonSlots;
					c.Result["dragonSlots"] = slots.Where(s => s.Value == dragon.Key).Select(s => (object)SlotJson(s.Key, 0, c.Player.DragonQuick, true)).ToList();
					foreach (int slot in slots.Where(s => s.Value == dragon.Key).Select(s => s.Key).ToList()) slots.Remove(slot);
				} },
			{ "URL_CHANGE_DRAGON_QUICK_SLOT", c =>
				{
					int quick = c.Request.GetInt("quickNumber");
					if (quick < 1 || 5 < quick) { Refuse(c, "bad quick slot"); return; }
					List<object> changes = c.Player.CurrentDragonSlots.Select(s => (object)SlotJson(s.Key, 0, c.Player.DragonQuick, true)).ToList();
					c.Player.DragonQuick = quick;
					changes.AddRange(c.Player.DragonSlotsJson(false));
					c.Result["dragonSlots"] = changes;
					c.Result["dragonSlotQuickNumber"] = quick;
				} },
			{ "URL_DRAGON_ENCHANT", c =>
				{
					Player p = c.Player;
					Inv dragon = Dragon(c);
					if (dragon == null) return;
					string enchantType = Tables.Str(Rules.DragonRow(dragon.Id), "EnchantType");
					Dictionary<string, object> row = Tables.Rows("DragonEnchant").FirstOrDefault(r => Tables.Int(r, "Level") == dragon.Enchant + 1 && Tables.Str(r, "Type") == (enchantType.Length == 0 ? "None" : enchantType));
					int max = Tables.Int(Rules.DragonRow(dragon.Id), "MaxEnchant");
					if (row == null || (0 < max && max <= dragon.Enchant)) { Refuse(c, "MaxEnchant"); return; }
					int scrolls = Tables.Int(row, "EnchantScroll");
					int scrollId = ItemIdOfType("Enchant");
					if (p.Gold < Tables.Int(row, "Price")) { Refuse(c, "LackGoldDesc"); return; }
					if (0 < scrolls && p.Count("item", scrollId) < scrolls) { Refuse(c, "LackItemDesc"); return; }
					p.Pay(PriceType.gold, Tables.Int(row, "Price"));
					if (0 < scrolls) p.Take(scrollId, scrolls, c.Changes);
					double rate = Tables.Double(row, "SuccessRate");
					if (0 < p.EnchantRateUpTicket) { p.EnchantRateUpTicket--; rate += Tables.Int(Tables.Row("Advertisement", Config.ADVERTISEMENT_DRAGON_ENCHANT_ID), "RewardId"); }
					bool success = Tables.Roll(rate);
					bool destroy = !success && Tables.Roll(Tables.Double(row, "DestroyRate"));
					if (success) Rules.EnchantUp(dragon);
					c.Changes.Add(destroy ? p.Remove(dragon) : p.Json(dragon));
					c.Result["enchantSuccess"] = (int)(success ? EnchantSuccessType.success : destroy ? EnchantSuccessType.destroy : EnchantSuccessType.fail);
					if (!success)
					{
						// Fail reward: egg pieces, one per level tried.
						Grant(c, MessageTakeType.item, Config.ITEM_ID_EGG_PIECE, dragon.Enchant + 1, 0);
						c.Result["rewardItem"] = new Dictionary<string, object> { { "itemId", Config.ITEM_ID_EGG_PIECE }, { "count", dragon.Enchant + 1 } };
					}
					int collected;
					if (success && (!p.Collects.TryGetValue(dragon.Id, out collected) || collected < dragon.Enchant))
					{
						p.Collects[dragon.Id] = dragon.Enchant;
						c.Result["dragonCollects"] = new List<object> { CollectJson(p, dragon.Id) };
					}
					Stomp.ToAll(Config.STOMP_SUBSCRIBE_NOTICE, new Dictionary<string, object> { { "key", new List<object> { new Dictionary<string, object>
					{
						{ "type", ((int)(success ? NoticeType.enchant : NoticeType.enchantFailure)).ToString() }, { "id", dragon.Id.ToString() },
						{ "reinforcement", (success ? dragon.Enchant : dragon.Enchant).ToString() }, { "fullName", p.Nickname },
					} } } });
				} },
			{ "URL_DRAGON_DEATH", c => { Inv d = Dragon(c); if (d != null && d.Status != "dead") { d.Status = "dead"; d.ReviveAt = DateTime.UtcNow.AddSeconds(ReviveSeconds); c.Changes.Add(c.Player.Json(d)); } } },
			{ "URL_DRAGON_REVIVE", c =>
				{
					Player p = c.Player;
					Inv dragon = Dragon(c);
					if (dragon == null) return;
					ReviveType type = (ReviveType)c.Request.GetInt("reviveType");
					if (dragon.Status != "dead") { Refuse(c, "unknown dragon"); return; }
					// Prices as RevivalPopup shows them; gold once per dragon; the timer only once its time has come.
					bool paid = (type == ReviveType.time && dragon.ReviveAt <= DateTime.UtcNow)
						|| (type == ReviveType.diamond && p.Pay(PriceType.diamond, ReviveCash))
						|| (type == ReviveType.gold && dragon.GoldRevive == 0 && p.Pay(PriceType.gold, ReviveGold))
						|| (type == ReviveType.scroll && p.Take(ItemIdOfType("ResurrectionScroll"), 1, c.Changes));
					if (!paid) { Refuse(c, "LackDesc"); return; }
					if (type == ReviveType.gold) dragon.GoldRevive++;
					dragon.Status = "alive";
					c.Changes.Add(p.Json(dragon));
				} },
			{ "URL_DRAGON_ASCEND", c =>
				{
					Player p = c.Player;
					Inv dragon = Dragon(c);
					if (dragon == null) return;
					Dictionary<string, object> row = Rules.DragonRow(dragon.Id);
					if (dragon.Enchant < 1 || Tables.Bool(row, "Immortality")) { Refuse(c, "LackEnchantLevel"); return; }
					// The client shows enchant x grade x 10 pieces, with the egg's grade up to +3.
					int grade = Tables.Int(dragon.Enchant <= 3 && 0 < Tables.Int(row, "EggID") ? Rules.DragonRow(Tables.Int(row, "EggID")) : row, "Grade");
					c.Changes.Add(p.Remove(dragon));
					Grant(c, MessageTakeType.item, Config.ITEM_ID_EGG_PIECE, dragon.Enchant * grade * 10, 0);
					c.Result["dragonSlots"] = new List<object>();
				} },
			{ "URL_DRAGON_COMBINE", c =>
				{
					Player p = c.Player;
					Inv main = Dragon(c, "hasDragonId1");
					Inv material = main == null ? null : Dragon(c, "hasDragonId2");
					if (material == null) return;
					Dictionary<string, object> row = Rules.DragonRow(main.Id);
					int grade = Tables.Int(row, "Grade");
					// Cost as the client shows it: 1000 gold and grade element stones per enchant above +3.
					int steps = main.Enchant - 3;
					int stoneId = Tables.Id(Tables.Rows("Item").FirstOrDefault(r => Tables.Str(r, "ItemType") == "Element" && Tables.Str(r, "Elemental") == Tables.Str(row, "Elemental")));
					if (main.Key == material.Key || material.Id != main.Id || steps < 1 || material.Enchant < 4 || Tables.Bool(row, "Immortality")) { Refuse(c, "LackEnchantLevel"); return; }
					if (p.Count("item", stoneId) < steps * grade) { Refuse(c, "LackItemDesc"); return; }
					if (!p.Pay(PriceType.gold, 1000 * steps)) { Refuse(c, "LackGoldDesc"); return; }
					p.Take(stoneId, steps * grade, c.Changes);
					c.Changes.Add(p.Remove(material));
					Dictionary<string, object> next = Tables.Rows("Dragon").FirstOrDefault(r => Tables.Int(r, "Grade") == grade + 1 && Tables.Str(r, "Elemental") == Tables.Str(row, "Elemental"));
					if (next != null) main.Id = Tables.Id(next);
					else Rules.EnchantUp(main);
					c.Changes.Add(p.Json(main));
				} },
			{ "URL_DRAGON_UPGRADE", c =>
				{
					Player p = c.Player;
					Inv dragon = Dragon(c);
					string stat = c.Request.Text("stat");
					if (dragon == null) return;
					int level;
					dragon.StatLevels.TryGetValue(stat + "Level", out level);
					// The level's row names the enchant it needs and how many of the stat's crystals it takes; the client adds the level's value.
					Dictionary<string, object> row = Tables.Rows("ZimonUpgrade").FirstOrDefault(r => Tables.Int(r, "Level") == level + 1);
					int crystal = Tables.Int(Tables.Rows("ZimonUpgradeMaterial").FirstOrDefault(r => string.Equals(Tables.Str(r, "Stat"), stat, StringComparison.OrdinalIgnoreCase)), "MaterialItemID");
					if (row == null || Tables.Str(Rules.DragonRow(dragon.Id), "EnchantType") != "Jimon" || dragon.Enchant < Tables.Int(row, "ValidEnchant")) { Refuse(c, "LackEnchantLevel"); return; }
					if (!p.Take(crystal, Tables.Int(row, "MaterialValue"), c.Changes)) { Refuse(c, "LackItemDesc"); return; }
					dragon.StatLevels[stat + "Level"] = level + 1;
					c.Changes.Add(p.Json(dragon));
				} },
			{ "URL_GET_COLLECT", c => c.Result["dragonCollects"] = c.Player.Collects.Keys.Select(id => (object)CollectJson(c.Player, id)).ToList() },
			{ "URL_COLLECT_REWARD", c =>
				{
					Player p = c.Player;
					int dragonId = c.Request.GetInt("dragonCollectId");
					int number = c.Request.GetInt("rewardNumber");
					int reached;
					if (!p.Collects.TryGetValue(dragonId, out reached) || reached < number || !p.CollectRewards.Add(dragonId + "/" + number)) { Refuse(c, "CollectCompletenessDesc"); return; }
					p.Diamond += 5 * Math.Max(1, number);
					c.Result["dragonCollects"] = new List<object> { CollectJson(p, dragonId) };
				} },
			{ "URL_STAGE_START", c =>
				{
					Player p = c.Player;
					int stageId = c.Request.GetInt("stageId");
					if (Tables.Row("Stage", stageId) == null && 0 < Rules.Stages.Count) { Refuse(c, "unknown stage"); return; }
					string type = Rules.StageType(stageId);
					if (type == "Gold" && !(0 < p.GoldStageTicket--)) { p.GoldStageTicket = 0; Refuse(c, "LackTicket"); return; }
					if (type == "Infinity" && !(0 < p.TowerTicket--)) { p.TowerTicket = 0; Refuse(c, "LackTicket"); return; }
					p.StageId = stageId;
					p.Wave = 1;
					c.Result["battleinfo"] = BattleInfo(p, null);
				} },
			{ "URL_STAGE_END", c =>
				{
					Player p = c.Player;
					long gold = 0, diamond = 0, exp = 0;
					List<object> items = new List<object>();
					foreach (int index in c.Request.Ints("killedMonstersIndex").Distinct())
					{
						if (index < 0 || p.Monsters.Count <= index) continue;
						Dictionary<string, object> m = p.Monsters[index];
						gold += Convert.ToInt64(m["gold"]);
						diamond += Convert.ToInt64(m["diamond"]);
						exp += Convert.ToInt64(m["exp"]);
						int monsterId = (int)m["monsterId"];
						p.Kills[monsterId] = (p.Kills.ContainsKey(monsterId) ? p.Kills[monsterId] : 0) + 1;
						foreach (int itemId in (List<object>)m["items"])
						{
							foreach (Inv item in p.Add("item", itemId, 1)) c.Changes.Add(p.Json(item));
							items.Add(new Dictionary<string, object> { { "itemId", itemId }, { "count", 1 } });
						}
					}
					p.Gold += gold;
					p.Diamond += diamond;
					bool levelUp = Rules.GainExp(p, exp);
					p.Wave++;
					p.TotalWave++;
					if (Rules.StageType(p.StageId) == "Infinity") p.TowerWave = Math.Max(p.TowerWave, p.Wave - 1);
					c.Result["battleinfo"] = BattleInfo(p, new Dictionary<string, object> { { "gold", gold }, { "diamond", diamond }, { "exp", exp }, { "items", items } });
					Dictionary<string, object> user = p.UserJson();
					user["levelUp"] = levelUp;
					c.Result["user"] = user;
				} },
			{ "URL_STAGE_FINISH", c =>
				{
					Player p = c.Player;
					int waves = Math.Max(0, p.Wave - 1);
					long totalHp = Math.Max(1, c.Request.GetLong("totalHp"));
					int score = waves * 100 + (int)(100 * (totalHp - Math.Min(totalHp, c.Request.GetLong("remainHp"))) / totalHp);
					if (Rules.StageType(p.StageId) == "Infinity") { p.TowerScore = Math.Max(p.TowerScore, score); p.TowerWave = Math.Max(p.TowerWave, waves); }
					c.Result["score"] = score;
					p.Monsters.Clear();
					p.StageId = Rules.Stages.Where(r => Rules.StageType(Tables.Id(r)) == "None" || Rules.StageType(Tables.Id(r)) == string.Empty).Select(r => Tables.Id(r)).DefaultIfEmpty(Rules.FirstStageId).Where(id => id <= Math.Max(p.StageId, Rules.FirstStageId)).DefaultIfEmpty(Rules.FirstStageId).Max();
				} },
			{ "URL_GAIN_REWARD_STAGE_QUEST", c =>
				{
					Player p = c.Player;
					foreach (Dictionary<string, object> quest in Quests(p).Cast<Dictionary<string, object>>().Where(q => (bool)q["success"]))
					{
						p.Gold += (int)quest["rewardGold"];
						p.Kills[(int)quest["monsterId"]] -= QuestTarget;
					}
					c.Result["hasMissions"] = Quests(p);
				} },
			{ "URL_REFRESH_DUNGEON_TICKET", c =>
				{
					Player p = c.Player;
					if (!p.Pay(PriceType.diamond, 50)) { Refuse(c, "LackDiaDesc"); return; }
					if (c.Request.GetInt("type") == 1) p.GoldStageTicket = 1; else p.TowerTicket = 1;
				} },
		};

		static Dictionary<string, object> CollectJson(Player p, int dragonId)
		{
			int reached;
			p.Collects.TryGetValue(dragonId, out reached);
			return new Dictionary<string, object>
			{
				{ "id", dragonId }, { "dragonId", dragonId }, { "reinforcement", reached },
				{ "enchantSuccessRewards", p.CollectRewards.Where(r => r.StartsWith(dragonId + "/")).Select(r => (object)int.Parse(r.Substring(r.IndexOf('/') + 1))).ToList() },
			};
		}

		static readonly Dictionary<string, Action<Call>> Items = new Dictionary<string, Action<Call>>
		{
			{ "URL_SELL", c =>
				{
					// Sold at the table price the sell popup shows (a stack: price x count); the dragon leaves its team slots too.
					Player p = c.Player;
					int type = c.Request.GetInt("type");
					Inv inv = 0 <= type && type < 3 ? p.Find(new[] { "dragon", "item", "soul" }[type], c.Request.GetInt("key")) : null;
					if (inv == null) { Refuse(c, "unknown item"); return; }
					Dictionary<string, object> row = type == 0 ? Rules.DragonRow(inv.Id) : Tables.Row(type == 1 ? "Item" : "Soul", inv.Id);
					p.Gold += Tables.Int(row, "Price") * (type == 1 ? inv.Count : 1);
					if (type == 0) c.Result["dragonSlots"] = p.CurrentDragonSlots.Where(s => s.Value == inv.Key).Select(s => (object)SlotJson(s.Key, 0, p.DragonQuick, true)).ToList();
					c.Changes.Add(p.Remove(inv));
				} },
			{ "URAL_GET_QUICKSLOT", c => { c.Result["itemSlots"] = c.Player.ItemSlotsJson(); c.Result["itemSlotQuickNumber"] = c.Player.ItemQuick; } },
			{ "URL_SET_QUICKSLOT", c =>
				{
					Inv item = c.Player.Find("item", c.Request.GetInt("hasItemId"));
					int slot = c.Request.GetInt("slotIndex");
					if (item == null || slot < 0 || 8 <= slot) { Refuse(c, "unknown item"); return; }
					List<object> changes = c.Player.ItemSlots.Where(s => s.Value == item.Key && s.Key != slot).Select(s => (object)new Dictionary<string, object> { { "slotIndex", s.Key }, { "isDel", true } }).ToList();
					foreach (int old in c.Player.ItemSlots.Where(s => s.Value == item.Key).Select(s => s.Key).ToList()) c.Player.ItemSlots.Remove(old);
					c.Player.ItemSlots[slot] = item.Key;
					changes.Add(new Dictionary<string, object> { { "slotIndex", slot }, { "hasItemId", item.Key } });
					c.Result["itemSlots"] = changes;
				} },
			{ "URL_RELEASE_QUICKSLOT", c =>
				{
					int slot = c.Request.GetInt("slotIndex");
					c.Player.ItemSlots.Remove(slot);
					c.Result["itemSlots"] = new List<object> { new Dictionary<string, object> { { "slotIndex", slot }, { "isDel", true } } };
				} },
			{ "URL_USE_ITEM", c =>
				{
					Player p = c.Player;
					Inv item = p.Find("item", c.Request.GetInt("hasItemId"));
					int count = Math.Max(1, c.Request.GetInt("count"));
					if (item == null || item.Count < count) { Refuse(c, "LackItemDesc"); return; }
					Dictionary<string, object> row = Tables.Row("Item", item.Id);
					string type = Tables.Str(row, "ItemType");
					int value = Tables.Int(row, "Value") * count;
					p.Take(item.Id, count, c.Changes);
					bool success = true;
					if (type == "Gold") p.Gold += value;
					else if (type == "Dia" || type == "Diamond") p.Diamond += value;
					else if (type == "DragonEgg" || type == "Egg")
					{
						List<Dictionary<string, object>> dragons = Tables.Rows("Dragon").Where(r => Tables.Int(r, "EggID") > 0 && Tables.Int(r, "Grade") <= Math.Max(2, Tables.Int(row, "Grade"))).ToList();
						for (int i = 0; i < count && 0 < dragons.Count; i++) Grant(c, MessageTakeType.dragon, Tables.Id(dragons[Tables.Random(0, dragons.Count)]), 1, 0);
					}
					else if (type == "SoulTicket")
					{
						List<Dictionary<string, object>> souls = Tables.Rows("Soul");
						for (int i = 0; i < count && 0 < souls.Count; i++) foreach (Inv soul in p.Add("soul", Tables.Id(souls[Tables.Random(0, souls.Count)]), 1)) c.Changes.Add(p.Json(soul));
					}
					else if (type == "LuckyBox")
					{
						for (int i = 0; i < count; i++) if (Tables.Roll(0.5)) p.Gold += Tables.Random(1, 6) * 1000; else p.Diamond += Tables.Random(1, 4) * 10;
					}
					else if (type == "Capture")
					{
						success = 0 < p.CaptureDragonId && Tables.Roll(Tables.Int(row, "Value"));
						if (success) foreach (Inv dragon in p.Add("dragon", p.CaptureDragonId, 1)) { dragon.CapturedStageId = p.StageId; c.Changes.Add(p.Json(dragon)); }
						p.CaptureDragonId = 0;
					}
					else if (Tables.Str(row, "BuffType").Length > 0)
					{
						p.Buffs[Tables.Str(row, "BuffType")] = new KeyValuePair<int, DateTime>(Tables.Int(row, "Value"), DateTime.UtcNow.AddSeconds(Math.Max(60, Tables.Int(row, "SubValue")) * count));
						Buffs(c);
					}
					c.Result["isSuccess"] = success;
				} },
			{ "URL_USE_COMBINE", c =>
				{
					Player p = c.Player;
					int targetId = c.Request.GetInt("itemId");
					Dictionary<string, object> target = Tables.Row("Item", targetId);
					Dictionary<string, object> source = Tables.Rows("Item").FirstOrDefault(r => Tables.Int(r, "CombinePossibleItem") == targetId);
					if (target == null || source == null) { Refuse(c, "unknown item"); return; }
					// The target names its material and count ("id:count") and its gold price; an ad watched instead pays the price.
					List<int> material = Tables.Str(target, "CombineMaterials").Split(':').Select(x => { int n; int.TryParse(x, out n); return n; }).ToList();
					int materialId = 0 < material[0] ? material[0] : Tables.Id(source);
					int need = Math.Max(1, 1 < material.Count ? material[1] : 1);
					bool ad = c.Request.GetBoolean("viewAd");
					int views = ViewsToday(p, Config.ADVERTISEMENT_ITEM_COMBINE_ID);
					if (p.Count("item", materialId) < need) { Refuse(c, "LackItemDesc"); return; }
					if (ad && Tables.Int(Tables.Row("Advertisement", Config.ADVERTISEMENT_ITEM_COMBINE_ID), "limitCount") <= views) { Refuse(c, "AdvertisementLimit"); return; }
					if (!ad && !p.Pay(PriceType.gold, Tables.Int(target, "CombinePrice"))) { Refuse(c, "LackGoldDesc"); return; }
					if (ad)
					{
						p.AdViews[Config.ADVERTISEMENT_ITEM_COMBINE_ID] = views + 1;
						p.AdDates[Config.ADVERTISEMENT_ITEM_COMBINE_ID] = DateTime.UtcNow;
						c.Result["ad"] = new List<object> { new Dictionary<string, object> { { "id", Config.ADVERTISEMENT_ITEM_COMBINE_ID }, { "viewCount", views + 1 }, { "lastViewDate", Player.Date(DateTime.UtcNow) } } };
					}
					p.Take(materialId, need, c.Changes);
					double rate = Tables.Double(target, "CombineRate", "SuccessRate");
					bool success = Tables.Roll(rate == 0 ? 50 : rate);
					if (success) Grant(c, MessageTakeType.item, targetId, 1, 0);
					c.Result["combineSuccess"] = success;
					c.Result["combineItemId"] = targetId;
					if (success) Stomp.ToAll(Config.STOMP_SUBSCRIBE_NOTICE, new Dictionary<string, object> { { "key", new List<object> { new Dictionary<string, object>
						{ { "type", ((int)NoticeType.combineSuccess).ToString() }, { "id", targetId.ToString() }, { "fullName", p.Nickname }, { "name", p.Nickname } } } } });
				} },
			{ "URL_USE_MAKE", c =>
				{
					Player p = c.Player;
					Dictionary<string, object> recipe = Tables.Row("Recipe", c.Request.GetInt("recipeId"));
					if (recipe == null) { Refuse(c, "unknown recipe"); return; }
					List<int> ids = Tables.Ints(recipe, "materialId");
					List<int> counts = Tables.Ints(recipe, "materialNumber");
					for (int i = 0; i < ids.Count; i++)
					{
						if (p.Count("item", ids[i]) < (i < counts.Count ? counts[i] : 1)) { Refuse(c, "LackItemDesc"); return; }
					}
					if (!p.Pay(PriceType.gold, Tables.Int(recipe, "price"))) { Refuse(c, "LackGoldDesc"); return; }
					for (int i = 0; i < ids.Count; i++) p.Take(ids[i], i < counts.Count ? counts[i] : 1, c.Changes);
					bool success = Tables.Roll(Tables.Double(recipe, "successRate"));
					MessageTakeType takeType;
					if (!Enum.TryParse(Tables.Str(recipe, "takeType"), true, out takeType)) takeType = MessageTakeType.dragon;
					if (success) Grant(c, takeType, Tables.Int(recipe, "takeId"), Math.Max(1, Tables.Int(recipe, "takeNumber")), 0);
					c.Result["makeSuccess"] = success;
				} },
		};

		static Inv Soul(Call c, string key = "hasSoulId")
		{
			Inv soul = c.Player.Find("soul", c.Request.GetInt(key));
			if (soul == null) Refuse(c, "unknown soul");
			return soul;
		}

		static int SoulGrade(Inv soul)
		{
			return Tables.Int(Tables.Row("Soul", soul.Id), "Grade");
		}

		/// <summary>Takes the gold and items of the CostForSoul rows (type, grade) x times, or refuses and takes nothing.</summary>
		static bool PaySoulCost(Call c, string type, IEnumerable<int> grades, int scrolls = 0)
		{
			Player p = c.Player;
			long gold = 0;
			Dictionary<int, int> items = new Dictionary<int, int>();
			if (0 < scrolls) items[ItemIdOfType("Enchant")] = scrolls;
			foreach (int grade in grades)
			{
				Dictionary<string, object> row = Tables.Rows("CostForSoul").FirstOrDefault(r => Tables.Str(r, "Type") == type && Tables.Int(r, "Grade") == grade);
				if (row == null) continue;
				string[] types = Tables.Str(row, "TakeTypes").Split('/');
				List<int> ids = Tables.Ints(row, "TakeIds");
				List<int> values = Tables.Ints(row, "TakeValues");
				for (int i = 0; i < types.Length && i < values.Count; i++)
				{
					if (types[i] == "gold") gold += values[i];
					else if (types[i] == "item" && i < ids.Count && 0 < values[i]) items[ids[i]] = (items.ContainsKey(ids[i]) ? items[ids[i]] : 0) + values[i];
				}
			}
			if (p.Gold < gold) { Refuse(c, "LackGoldDesc"); return false; }
			if (items.Any(i => p.Count("item", i.Key) < i.Value)) { Refuse(c, "LackDesc"); return false; }
			p.Pay(PriceType.gold, gold);
			foreach (KeyValuePair<int, int> item in items) p.Take(item.Key, item.Value, c.Changes);
			return true;
		}

		static readonly Dictionary<string, Action<Call>> Souls = new Dictionary<string, Action<Call>>
		{
			{ "URL_SOUL_INFO", c => { Inv s = Soul(c); if (s != null) c.Changes.Add(c.Player.Json(s)); } },
			{ "URL_SOUL_DRAW", c =>
				{
					Player p = c.Player;
					Dictionary<string, object> machine = Tables.Row("SoulSlotMachine", c.Request.GetInt("slotMachineId"));
					PriceType priceType;
					Enum.TryParse(Tables.Str(machine, "priceType"), true, out priceType);
					List<int> pool = Tables.Ints(machine, "SoulIds");
					List<Dictionary<string, object>> souls = Tables.Rows("Soul").Where(r => pool.Count == 0 || pool.Contains(Tables.Id(r))).ToList();
					if (machine == null || souls.Count == 0) { Refuse(c, "unknown slot machine"); return; }
					if (!p.Pay(priceType, Tables.Int(machine, "price"))) { Refuse(c, priceType == PriceType.gold ? "LackGoldDesc" : "LackDiaDesc"); return; }
					int count = Math.Max(1, Tables.Int(machine, "count", "Count"));
					for (int i = 0; i < count; i++)
					{
						foreach (Inv soul in p.Add("soul", Tables.Id(souls[Tables.Random(0, souls.Count)]), 1)) c.Changes.Add(p.Json(soul));
					}
				} },
			{ "URL_SOUL_LEVELUP", c =>
				{
					Player p = c.Player;
					Inv soul = Soul(c);
					if (soul == null) return;
					int grade = SoulGrade(soul);
					Dictionary<string, object> row = Tables.Rows("LevelForSoul").FirstOrDefault(r => Tables.Int(r, "level") == soul.Level + 1 && Tables.Int(r, "grade") == grade);
					if (row == null) { Refuse(c, "MaxLevel"); return; }
					int need = Math.Max(0, Tables.Int(row, "exp") - soul.Exp);
					if (soul.ExpPoint < need) { Refuse(c, "LackDesc"); return; }
					if (!PaySoulCost(c, "LevelUp", new[] { grade })) return;
					soul.ExpPoint -= need;
					soul.Exp = 0;
					soul.Level++;
					c.Changes.Add(p.Json(soul));
				} },
			{ "URL_SOUL_SACRIFICE", c =>
				{
					Player p = c.Player;
					Inv main = Soul(c, "mainSoulId");
					if (main == null) return;
					List<Inv> materials = c.Request.Ints("materialSoulIds").Select(k => p.Find("soul", k)).Where(s => s != null && s != main).ToList();
					bool enchant = c.Request.GetInt("type") == 2;
					if (materials.Count == 0) { Refuse(c, "LackDesc"); return; }
					if (!PaySoulCost(c, "Point", materials.Select(SoulGrade), enchant ? materials.Count : 0)) return;
					foreach (Inv material in materials)
					{
						// The points the client shows: Spirit.GiveableEnchantPoint / GiveableExpPoint.
						if (enchant) main.Point += (int)(10.0 * Math.Pow(2.5, SoulGrade(material) - 1) * (0.9 + material.Enchant / 10));
						else main.ExpPoint += Tables.Int(Tables.Row("Soul", material.Id), "DecomposeExpPoint") * Math.Max(1, material.Enchant);
						c.Changes.Add(p.Remove(material));
					}
					c.Changes.Add(p.Json(main));
				} },
			{ "URL_SOUL_ENCHANT", c =>
				{
					Player p = c.Player;
					Inv soul = Soul(c);
					if (soul == null) return;
					int grade = SoulGrade(soul);
					Dictionary<string, object> row = Tables.Rows("SoulEnchant").FirstOrDefault(r => Tables.Int(r, "Reinforcement") == soul.Enchant + 1 && (Tables.Int(r, "Grade") == grade || Tables.Value(r, "Grade") == null));
					if (row == null) { Refuse(c, "MaxEnchant"); return; }
					int need = Tables.Int(row, "NeedPoint");
					if (soul.Point < need) { Refuse(c, "LackDesc"); return; }
					if (!PaySoulCost(c, "Enchant", new[] { grade })) return;
					soul.Point -= need;
					double rate = Tables.Double(row, "SuccessRate");
					if (0 < p.EnchantRateUpTicket) { p.EnchantRateUpTicket--; rate += Tables.Int(Tables.Row("Advertisement", Config.ADVERTISEMENT_DRAGON_ENCHANT_ID), "RewardId"); }
					bool success = Tables.Roll(Math.Min(100, rate) / 100.0);
					if (success) soul.Enchant++;
					c.Changes.Add(p.Json(soul));
					c.Result["enchantSuccess"] = (int)(success ? EnchantSuccessType.success : EnchantSuccessType.fail);
				} },
			{ "URL_SOUL_EVOLVE", c =>
				{
					Player p = c.Player;
					Inv main = Soul(c, "mainSoulId");
					Inv material = main == null ? null : Soul(c, "materialSoulId");
					if (material == null) return;
					int grade = SoulGrade(main);
					Dictionary<string, object> next = Tables.Rows("Soul").FirstOrDefault(r => Tables.Int(r, "Grade") == grade + 1 && Tables.Str(r, "Elemental") == Tables.Str(Tables.Row("Soul", main.Id), "Elemental"));
					if (main == material || next == null || material.Id != main.Id || material.Level != main.Level || material.Enchant != main.Enchant) { Refuse(c, "unknown soul"); return; }
					if (!PaySoulCost(c, "Evolution", new[] { grade + 1 })) return;
					c.Changes.Add(p.Remove(material));
					main.Id = Tables.Id(next);
					main.Stats = Rules.SoulStats(main.Id);
					c.Changes.Add(p.Json(main));
				} },
			{ "URL_SOUL_EQUIP", c =>
				{
					Player p = c.Player;
					Inv dragon = Dragon(c);
					Inv soul = dragon == null ? null : Soul(c);
					if (soul == null) return;
					int max = Tables.Int(Rules.DragonRow(dragon.Id), "SoulMax");
					int order = c.Request.GetInt("orderNumber");
					if (0 < max && max <= order) { Refuse(c, "SoulMax"); return; }
					foreach (Inv other in p.Inventory.Where(d => d.Type == "dragon" && d.Souls.ContainsValue(soul.Key)).ToList())
					{
						foreach (int slot in other.Souls.Where(s => s.Value == soul.Key).Select(s => s.Key).ToList()) other.Souls.Remove(slot);
						if (other != dragon) c.Changes.Add(p.Json(other));
					}
					dragon.Souls[order] = soul.Key;
					c.Changes.Add(p.Json(dragon));
				} },
			{ "URL_SOUL_UNEQUIP", c =>
				{
					Inv dragon = Dragon(c);
					if (dragon == null) return;
					dragon.Souls.Remove(c.Request.GetInt("orderNumber"));
					c.Changes.Add(c.Player.Json(dragon));
				} },
		};
	}
}

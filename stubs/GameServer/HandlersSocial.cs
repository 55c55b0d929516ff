// Server stand-in: messages, hiring, shop, friends, rankings and PvP, computed over the players the server holds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public static partial class Handlers
	{
		static void Notify(Player to, commonNoticeType type)
		{
			Stomp.ToPlayer(to.Id, Config.STOMP_SUBSCRIBE_COMMON, new Dictionary<string, object> { { "commonNoticeType", type.ToString() } });
		}

		/// <summary>A message into a player's inbox; the socket tells the player to fetch it again.</summary>
		public static void Mail(Player to, MessageTakeType type, int id, int number, string text)
		{
			to.Mails.Add(new Mail { Id = to.Mails.Select(m => m.Id).DefaultIfEmpty(0).Max() + 1, TakeType = type, TakeId = id, TakeNumber = number, Text = text });
			Stomp.ToPlayer(to.Id, Config.STOMP_SUBSCRIBE_NOTICE, new Dictionary<string, object> { { "key", new List<object> { new Dictionary<string, object> { { "type", ((int)NoticeType.refreshMessage).ToString() } } } } });
		}

		static bool Receive(Call c, int messageId)
		{
			Mail mail = c.Player.Mails.FirstOrDefault(m => m.Id == messageId && m.Kept);
			if (mail == null)
			{
				return false;
			}
			c.Player.Mails.Remove(mail);
			Grant(c, mail.TakeType, mail.TakeId, mail.TakeNumber, mail.Reinforcement);
			return true;
		}

		static int s_hireId;

		static void NewHires(Player p)
		{
			p.Hires.Clear();
			List<Dictionary<string, object>> dragons = Tables.Rows("Dragon").Where(r => Tables.Int(r, "EggID") > 0).ToList();
			for (int i = 0; i < 3 && 0 < dragons.Count; i++)
			{
				Dictionary<string, object> row = dragons[Tables.Random(0, dragons.Count)];
				p.Hires.Add(new HireOffer { Id = ++s_hireId, Index = i, DragonId = Tables.Id(row), Reinforcement = Tables.Random(0, 4), Price = 100 * Math.Max(1, Tables.Int(row, "Grade")) });
			}
		}

		static List<object> HireJson(Player p)
		{
			return p.Hires.Select(h => (object)new Dictionary<string, object>
			{
				{ "id", h.Id }, { "index", h.Index }, { "dragonId", h.DragonId }, { "reinforcement", h.Reinforcement }, { "remainPersuadeCount", h.Persuade },
				{ "price", h.Price }, { "success", h.Hired }, { "sale", 0f },
			}).ToList();
		}

		static HireOffer Hire(Call c)
		{
			HireOffer hire = c.Player.Hires.FirstOrDefault(h => h.Id == c.Request.GetInt("hireInfoId"));
			if (hire == null || hire.Hired)
			{
				Refuse(c, "unknown hire");
				return null;
			}
			return hire;
		}

		static void GiveHire(Call c, HireOffer hire)
		{
			hire.Hired = true;
			Grant(c, MessageTakeType.dragon, hire.DragonId, 1, hire.Reinforcement);
		}

		public static List<Player> Ranked(Func<Player, double> score)
		{
			return Server.Players.Where(p => !string.IsNullOrEmpty(p.Nickname)).OrderByDescending(score).ThenBy(p => p.Id).ToList();
		}

		static void Ranking(Call c, Func<Player, double> score)
		{
			List<Player> ranked = Ranked(score);
			c.Result["rankings"] = ranked.Take(50).Select((p, i) => (object)p.RankingJson(i + 1)).ToList();
			int mine = ranked.IndexOf(c.Player);
			c.Result["myRanking"] = c.Player.RankingJson(mine < 0 ? ranked.Count + 1 : mine + 1);
		}

		static readonly Dictionary<string, Action<Call>> Social = new Dictionary<string, Action<Call>>
		{
			{ "URL_MESSAGE_GET", c => c.Result["messages"] = c.Player.Mails.Where(m => m.Kept).Select(m => (object)c.Player.MailJson(m)).ToList() },
			{ "URL_MESSAGE_RECEIVE", c => { if (!Receive(c, c.Request.GetInt("messageId"))) Refuse(c, "unknown message"); } },
			{ "URL_MESSAGE_RECEIVE_ALL", c => c.Result["acceptedMessages"] = c.Request.Ints("messages").Where(id => Receive(c, id)).Cast<object>().ToList() },
			{ "URL_HIRE_INFO", c => { if (c.Player.Hires.Count == 0) NewHires(c.Player); c.Result["hireInfos"] = HireJson(c.Player); } },
			{ "URL_HIRE_REFRESH", c =>
				{
					Player p = c.Player;
					PriceType type;
					Enum.TryParse(c.Request.Text("priceType"), true, out type);
					bool paid = type == PriceType.gold ? 0 < p.InterviewTicket : p.Pay(PriceType.diamond, 100);
					if (type == PriceType.gold && paid) p.InterviewTicket--;
					c.Result["code"] = paid ? 1 : 0;
					if (paid) { NewHires(p); c.Result["hireInfos"] = HireJson(p); }
				} },
			{ "URL_HIRE_PERSUADE", c =>
				{
					HireOffer hire = Hire(c);
					if (hire == null) return;
					if (hire.Persuade <= 0) { Refuse(c, "RecruitNoChance"); return; }
					hire.Persuade--;
					if (c.Request.GetBoolean("viewAd"))
					{
						int views = ViewsToday(c.Player, Config.ADVERTISEMENT_HIRE_ID);
						c.Player.AdViews[Config.ADVERTISEMENT_HIRE_ID] = views + 1;
						c.Player.AdDates[Config.ADVERTISEMENT_HIRE_ID] = DateTime.UtcNow;
						c.Result["ad"] = new List<object> { new Dictionary<string, object> { { "id", Config.ADVERTISEMENT_HIRE_ID }, { "viewCount", views + 1 }, { "lastViewDate", Player.Date(DateTime.UtcNow) } } };
					}
					bool success = Tables.Roll(c.Request.GetBoolean("viewAd") ? 50 : 30);
					if (success) GiveHire(c, hire);
					c.Result["hireSuccess"] = success;
					c.Result["hireInfos"] = HireJson(c.Player);
				} },
			{ "URL_HIRE_BUY", c =>
				{
					HireOffer hire = Hire(c);
					if (hire == null) return;
					if (!c.Player.Pay(PriceType.diamond, hire.Price)) { Refuse(c, "LackDiaDesc"); return; }
					GiveHire(c, hire);
					c.Result["hireInfos"] = HireJson(c.Player);
				} },
			{ "URL_FRIEND_GET_LIST", c => c.Result["friends"] = c.Player.Friends.Where(id => Server.ById(id) != null).Select(id => (object)c.Player.FriendJson(id)).ToList() },
			{ "URL_FRIEND_GET_REQUEST_LIST", c => c.Result["friendRequests"] = c.Player.FriendRequests.Where(id => Server.ById(id) != null).Select(id => (object)c.Player.FriendJson(id)).ToList() },
			{ "URL_FRIEND_SUGGEST", c => c.Result["users"] = Server.Players.Where(x => x != c.Player && !c.Player.Friends.Contains(x.Id) && x.Nickname.Length > 0).Take(10).Select(x => (object)c.Player.FriendJson(x.Id)).ToList() },
			{ "URL_FRIEND_FIND", c =>
				{
					string name = c.Request.Text("name");
					c.Result["users"] = Server.Players.Where(x => x != c.Player && x.Nickname.Length > 0 && x.Nickname.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0).Select(x => (object)c.Player.FriendJson(x.Id)).ToList();
				} },
			{ "URL_FRIEND_REQUEST", c =>
				{
					Player other = Server.ById(c.Request.GetInt("userId"));
					if (other == null || other == c.Player || c.Player.Friends.Contains(other.Id)) { Refuse(c, "unknown user"); return; }
					if (other.Bot) { other.Friends.Add(c.Player.Id); c.Player.Friends.Add(other.Id); c.Result["friends"] = new List<object> { c.Player.FriendJson(other.Id) }; return; }
					other.FriendRequests.Add(c.Player.Id);
					Notify(other, commonNoticeType.friend);
				} },
			{ "URL_FRIEND_ACCEPT", c =>
				{
					int id = c.Request.GetInt("requestId");
					Player other = Server.ById(id);
					if (!c.Player.FriendRequests.Remove(id) || other == null) { Refuse(c, "unknown request"); return; }
					if (c.Request.GetBoolean("accept"))
					{
						c.Player.Friends.Add(id);
						other.Friends.Add(c.Player.Id);
						c.Result["friends"] = new List<object> { c.Player.FriendJson(id) };
						Notify(other, commonNoticeType.friend);
					}
					c.Result["friendRequests"] = new List<object> { new Dictionary<string, object> { { "id", id }, { "userId", id }, { "isDel", true } } };
				} },
			{ "URL_FRIEND_DELETE", c =>
				{
					int id = c.Request.GetInt("friendId") != 0 ? c.Request.GetInt("friendId") : c.Request.GetInt("userId");
					if (!c.Player.Friends.Remove(id)) { Refuse(c, "unknown friend"); return; }
					Player other = Server.ById(id);
					if (other != null) other.Friends.Remove(c.Player.Id);
					c.Result["friends"] = new List<object> { new Dictionary<string, object> { { "id", id }, { "userId", id }, { "isDel", true } } };
				} },
			{ "URL_FRIEND_SEND_POINT", c =>
				{
					List<int> ids = c.Request.Ints("friendIds");
					if (ids.Count == 0 && c.Request.Get("friendId") != null) ids.Add(c.Request.GetInt("friendId"));
					if (ids.Count == 0 && c.Request.Get("userId") != null) ids.Add(c.Request.GetInt("userId"));
					List<object> sent = new List<object>();
					foreach (int id in ids.Where(c.Player.Friends.Contains))
					{
						DateTime last;
						if (c.Player.FriendPointSent.TryGetValue(id, out last) && DateTime.UtcNow < last.AddDays(1)) continue;
						c.Player.FriendPointSent[id] = DateTime.UtcNow;
						Player other = Server.ById(id);
						if (other != null) Mail(other, MessageTakeType.gold, 0, 100, c.Player.Nickname);
						sent.Add(c.Player.FriendJson(id));
					}
					if (sent.Count == 0) { Refuse(c, "FriendPointSent"); return; }
					c.Result["friends"] = sent;
				} },
			{ "URL_FRIEND_INVITE", c =>
				{
					Player other = Server.ById(c.Request.GetInt("userId"));
					if (other == null) { Refuse(c, "unknown user"); return; }
					c.Result["friendDragonCollects"] = other.Collects.Keys.Select(id => (object)CollectJson(other, id)).ToList();
				} },
			{ "URL_RANKING_COLOSSEUM", c => Ranking(c, p => p.PvpPoint) },
			{ "URL_RANKING_POWER", c => Ranking(c, p => p.Power) },
			{ "URL_RANKING_INFINITY_TOWER", c => Ranking(c, p => p.TowerScore) },
			{ "URL_RANKING_POWER_UPDATE", c => c.Result["myRanking"] = c.Player.RankingJson(Ranked(p => p.Power).IndexOf(c.Player) + 1) },
			{ "URL_RANKING_HISTORY", c =>
				{
					Player p = c.Player;
					Dictionary<string, object> now = p.RankingJson(Ranked(x => x.PvpPoint).IndexOf(p) + 1);
					now["playCount"] = p.Win + p.Lose;
					p.BestRank = Math.Min(p.BestRank, (int)now["rank"]);
					now["bestRank"] = p.BestRank;
					c.Result["nowPvpInfo"] = now;
					c.Result["historys"] = p.PvpLogs.Cast<object>().ToList();
				} },
			{ "URL_RANKING_LOG", c =>
				{
					Player other = Server.ById(c.Request.GetInt("userId"));
					if (other == null) { Refuse(c, "unknown user"); return; }
					Dictionary<string, object> info = other.RankingJson(Ranked(x => x.PvpPoint).IndexOf(other) + 1);
					Dictionary<string, object> logged;
					if (other.PvpTeams.TryGetValue(c.Request.GetInt("pvpLogId"), out logged)) foreach (KeyValuePair<string, object> pair in logged) info[pair.Key] = pair.Value;
					c.Result["info"] = info;
				} },
			{ "URL_PVP_SEARCH", c => PvpMatch(c, Server.Players.Where(x => x != c.Player && x.Nickname.Length > 0).OrderBy(x => Math.Abs(x.PvpPoint - c.Player.PvpPoint)).FirstOrDefault()) },
			{ "URL_PVP_CREATE_ROOM", c => { s_rooms.Add(c.Player.Id); c.Result["roomId"] = c.Player.Id; } },
			{ "URL_PVP_JOIN_ROOM", JoinRoom },
			{ "URL_PVP_CANCEL_ROOM", c => s_rooms.Remove(c.Player.Id) },
		};

		static void PvpMatch(Call c, Player enemy, bool friendly = false)
		{
			if (enemy == null || enemy == c.Player) { Refuse(c, "no opponent"); return; }
			if (!friendly && !Stake(c)) return;
			c.Result["enemy"] = enemy.RankingJson(Ranked(x => x.PvpPoint).IndexOf(enemy) + 1);
			c.Result["enemyUserId"] = enemy.Id;
			c.Result["dragons"] = enemy.CurrentDragonSlots.Select(s => enemy.Find("dragon", s.Value)).Where(d => d != null).Select(d => (object)enemy.Json(d)).ToList();
			c.Result["friendly"] = friendly;
			c.Result["records"] = PvpRecords(c, c.Player, enemy, friendly);
		}

		static readonly Dictionary<string, Action<Call>> Shop = new Dictionary<string, Action<Call>>
		{
			{ "URL_PRODUCT_GET", c =>
				{
					c.Result["productInfo"] = c.Player.ProductBuys.Select(b => (object)new Dictionary<string, object> { { "productId", b.Key }, { "buyCount", b.Value }, { "dateCreated", Player.Date(c.Player.ProductDates[b.Key]) } }).ToList();
					c.Result["userSubscription"] = c.Player.ProductBuys.Keys.Where(id => Tables.Rows("SubPackage").Any(r => Tables.Int(r, "ProductId") == id)).Select(id => (object)SubscriptionJson(c.Player, id)).ToList();
				} },
			{ "URL_PRODUCT_BUY", c =>
				{
					Player p = c.Player;
					int id = c.Request.GetInt("productId");
					Dictionary<string, object> row = Tables.Row("Shop", id);
					int bought;
					p.ProductBuys.TryGetValue(id, out bought);
					int limit = Tables.Int(row, "LimitCount");
					int number = Math.Max(1, c.Request.GetInt("number"));
					if (row == null || (0 < limit && limit < bought + number)) { Refuse(c, "ShopLimit"); return; }
					bool store = Tables.Str(row, "inappID").Length > 0 || Tables.Str(row, "oneInappID").Length > 0;
					if (store)
					{
						if (c.Request.Text("receipt").Length == 0) { Refuse(c, "receipt missing"); return; }
					}
					else
					{
						PriceType priceType;
						Enum.TryParse(Tables.Str(row, "PriceType"), true, out priceType);
						if (!p.Pay(priceType, (long)Tables.Double(row, "Price") * number)) { Refuse(c, priceType == PriceType.gold ? "LackGoldDesc" : "LackDiaDesc"); return; }
					}
					List<int> values = Tables.Ints(row, "Values");
					List<int> rewards = Tables.Ints(row, "RewardIDs");
					string type = Tables.Str(row, "Type");
					for (int n = 0; n < number; n++)
					{
						if (type == "Gold") Grant(c, MessageTakeType.gold, 0, values.FirstOrDefault(), 0);
						else if (type == "Diamond") Grant(c, MessageTakeType.diamond, 0, values.FirstOrDefault(), 0);
						else if (type == "Item") for (int i = 0; i < rewards.Count; i++) Grant(c, MessageTakeType.item, rewards[i], i < values.Count ? values[i] : 1, 0);
						else if (type == "Package")
						{
							foreach (Dictionary<string, object> package in rewards.Select(r => Tables.Row("Package", r)).Where(r => r != null))
							{
								Grant(c, (MessageTakeType)Tables.Int(package, "Type"), Tables.Int(package, "RewardID"), Tables.Int(package, "Value"), Tables.Int(package, "Enchant"));
							}
						}
					}
					p.ProductBuys[id] = bought + number;
					p.ProductDates[id] = DateTime.UtcNow;
					c.Result["productInfo"] = new List<object> { new Dictionary<string, object> { { "productId", id }, { "buyCount", bought + number }, { "dateCreated", Player.Date(DateTime.UtcNow) } } };
				} },
			{ "URL_PRODUCT_BUY_SUBPACKAGE", c =>
				{
					Player p = c.Player;
					int productId = c.Request.GetInt("productId");
					Dictionary<string, object> sub = Tables.Row("SubPackage", c.Request.GetInt("subPackageId"));
					string key = "sub" + productId + "/" + c.Request.GetInt("subPackageId");
					// A period product's sub-package is its daily reward, taken once a day (the client's day, UTC+9); the others once.
					bool daily = Tables.Str(Tables.Row("Shop", productId), "ProductType") == "Period";
					KeyValuePair<int, DateTime> taken;
					p.Subscriptions.TryGetValue(productId, out taken);
					if (sub == null || !p.ProductBuys.ContainsKey(productId) || (daily ? taken.Value.AddHours(9).Date == DateTime.UtcNow.AddHours(9).Date : !p.CollectRewards.Add(key))) { Refuse(c, "unknown package"); return; }
					int goal = Tables.Int(sub, "Goal");
					if (p.Level < goal) { p.CollectRewards.Remove(key); Refuse(c, "LackLevel"); return; }
					List<int> ids = Tables.Ints(sub, "RewardIds", "RewardIDs");
					string[] types = Tables.Str(sub, "RewardTypes").Split('/');
					List<int> values = Tables.Ints(sub, "RewardValues");
					for (int i = 0; i < values.Count; i++)
					{
						MessageTakeType type;
						Enum.TryParse(i < types.Length ? types[i] : string.Empty, true, out type);
						Grant(c, type, i < ids.Count ? ids[i] : 0, values[i], 0);
					}
					p.Subscriptions[productId] = new KeyValuePair<int, DateTime>(taken.Key + 1, DateTime.UtcNow);
					c.Result["userSubscription"] = new List<object> { SubscriptionJson(p, productId) };
				} },
		};

		/// <summary>A bought package's sub-rewards: those reached (level goal), those taken, how often and when last.</summary>
		static Dictionary<string, object> SubscriptionJson(Player p, int productId)
		{
			KeyValuePair<int, DateTime> taken;
			p.Subscriptions.TryGetValue(productId, out taken);
			List<int> subs = Tables.Rows("SubPackage").Where(r => Tables.Int(r, "ProductId") == productId && Tables.Int(r, "Goal") <= p.Level).Select(r => Tables.Id(r)).ToList();
			return new Dictionary<string, object>
			{
				{ "productId", productId }, { "activeIds", subs.Cast<object>().ToList() }, { "takeIds", subs.Where(id => p.CollectRewards.Contains("sub" + productId + "/" + id)).Cast<object>().ToList() },
				{ "takeCount", taken.Key }, { "lastReceiveDate", Player.Date(taken.Value) }, { "DateCreated", Player.Date(p.ProductDates[productId]) },
			};
		}
	}
}

// Server stand-in: a colosseum match fought on the server from both placed teams, sent as the record RecordManager replays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public static partial class Handlers
	{
		// BattleStatus values of the record lines (Attacking, Hitted, Dead).
		const int Attacking = 0, Hitted = 1, Dead = 6;

		// Friendly rooms open for a friend to join, by their creator's id (the room code).
		static readonly HashSet<int> s_rooms = new HashSet<int>();

		/// <summary>A bet's stake (Config.BETTING_STAKES) is paid when the match starts; one the player can't pay refuses the search.</summary>
		static bool Stake(Call c)
		{
			BettingType bet = (BettingType)c.Request.GetInt("bettingType");
			if (bet == BettingType.None || c.Player.Pay(bet == BettingType.Gold ? PriceType.gold : PriceType.diamond, Config.BETTING_STAKES[(int)bet])) return true;
			Refuse(c, bet == BettingType.Gold ? "LackGoldDesc" : "LackDiaDesc");
			return false;
		}

		/// <summary>A friend joins an open room, which closes; the room's creator gets the same match over the socket.</summary>
		static void JoinRoom(Call c)
		{
			int room;
			int.TryParse(c.Request.Text("roomId"), out room);
			if (room == c.Player.Id || !s_rooms.Remove(room)) { Refuse(c, "no opponent"); return; }
			PvpMatch(c, Server.ById(room), true);
			Stomp.ToPlayer(room, Config.STOMP_SUBSCRIBE_COMMON, new Dictionary<string, object>
			{
				{ "commonNoticeType", commonNoticeType.pvpMatch.ToString() },
				{ "result", new Dictionary<string, object> { { "friendly", true }, { "records", c.Result["records"] } } },
			});
		}

		class Fighter
		{
			public string Team;
			public int Index, Hp, Attack, Defence;
		}

		static List<Fighter> Fighters(Player p, string team, List<object> units)
		{
			List<Fighter> list = new List<Fighter>();
			foreach (KeyValuePair<int, int> slot in p.CurrentDragonSlots.OrderBy(s => s.Key))
			{
				Inv dragon = p.Find("dragon", slot.Value);
				if (dragon == null) continue;
				Dictionary<string, object> row = Rules.DragonRow(dragon.Id);
				list.Add(new Fighter
				{
					Team = team, Index = list.Count + 1,
					Hp = Math.Max(1, (int)Tables.Double(row, "HP") + dragon.Hp),
					Attack = (int)Tables.Double(row, "Attack") + dragon.Attack,
					Defence = (int)Tables.Double(row, "Defence") + dragon.Defence,
				});
				units.AddRange(new object[] { slot.Key, dragon.Enchant, dragon.Id, new List<object>() });
			}
			return list;
		}

		/// <summary>
		/// Slots 0–18 as RecordManager.SetData reads them (teams, infos, units, buffs, results, rewards), then one line per
		/// attack, hit or death and the teams' HP after it. A ranked match moves both players' points; a friendly one doesn't.
		/// </summary>
		static List<object> PvpRecords(Call c, Player a, Player b, bool friendly)
		{
			List<object> unitsA = new List<object>(), unitsB = new List<object>();
			List<Fighter> teamA = Fighters(a, "A", unitsA), teamB = Fighters(b, "B", unitsB);
			int totalA = teamA.Sum(f => f.Hp), totalB = teamB.Sum(f => f.Hp);
			List<object> steps = new List<object>();
			for (int round = 0; round < 50 && teamA.Any(f => 0 < f.Hp) && teamB.Any(f => 0 < f.Hp); round++)
			{
				foreach (Fighter attacker in teamA.Concat(teamB).Where(f => 0 < f.Hp).ToList())
				{
					Fighter target = (attacker.Team == "A" ? teamB : teamA).FirstOrDefault(f => 0 < f.Hp);
					if (target == null || attacker.Hp <= 0) continue;
					int damage = Math.Max(1, attacker.Attack - target.Defence / 2);
					target.Hp = Math.Max(0, target.Hp - damage);
					steps.Add(new List<object> { attacker.Team, attacker.Index, Attacking, target.Team, target.Index });
					steps.Add(new List<object> { target.Team, target.Index, target.Hp == 0 ? Dead : Hitted, damage });
					steps.Add(new List<object> { teamA.Sum(f => f.Hp), teamB.Sum(f => f.Hp) });
				}
			}
			bool winA = (float)teamA.Sum(f => f.Hp) / Math.Max(1, totalA) >= (float)teamB.Sum(f => f.Hp) / Math.Max(1, totalB);
			int rankA = Ranked(x => x.PvpPoint).IndexOf(a) + 1, rankB = Ranked(x => x.PvpPoint).IndexOf(b) + 1;
			int scoreA = a.PvpPoint, scoreB = b.PvpPoint;
			if (!friendly)
			{
				Score(a, winA, b);
				Score(b, !winA, a);
				if (winA) Grant(c, MessageTakeType.gold, 0, 100, 0);
				// A won bet pays back its stake and 10% (Gold) or 20% (Diamond) more, as BettingResultDesc_1/_2 say; a lost one nothing.
				BettingType bet = (BettingType)c.Request.GetInt("bettingType");
				int bonus = bet == BettingType.None ? -1 : winA ? Config.BETTING_STAKES[(int)bet] * (10 + (int)bet) / 10 : 0;
				if (0 < bonus) Grant(c, bet == BettingType.Gold ? MessageTakeType.gold : MessageTakeType.diamond, 0, bonus, 0);
				c.Result["bettingBonus"] = bonus;
			}
			List<object> records = new List<object>
			{
				new List<object> { a.Id, "A", b.Id, "B" },
				new List<object> { a.Nickname, a.Level, (double)a.Power, totalA, a.WinningStreak, a.Tier },
				new List<object> { b.Nickname, b.Level, (double)b.Power, totalB, b.WinningStreak, b.Tier },
				unitsA, unitsB,
				Enumerable.Repeat((object)0, 12).ToList(), Enumerable.Repeat((object)0, 12).ToList(),
				new List<object>(), new List<object>(),
				new List<object> { winA ? "win" : "lose", scoreA, a.PvpPoint, rankA, Ranked(x => x.PvpPoint).IndexOf(a) + 1 },
				new List<object> { winA ? "lose" : "win", scoreB, b.PvpPoint, rankB, Ranked(x => x.PvpPoint).IndexOf(b) + 1 },
				winA && !friendly ? new List<object> { (int)MessageTakeType.gold, 0, 100 } : new List<object> { 99, 0, 0 },
				new List<object> { 99, 0, 0 },
			};
			for (int i = 13; i < 19; i++) records.Add(new List<object>());
			records.AddRange(steps);
			return records;
		}

		static int s_pvpLogId;

		/// <summary>
		/// Points, streak, best rank and last result after a ranked match; the history row shows the opponent with this player's
		/// result. The log keeps both teams (and results) under its id for the ranking log.
		/// </summary>
		static void Score(Player p, bool win, Player enemy)
		{
			if (win) { p.Win++; p.PvpPoint += 20; p.WinningStreak++; }
			else { p.Lose++; p.PvpPoint = Math.Max(0, p.PvpPoint - 10); p.WinningStreak = 0; }
			foreach (Player x in new[] { p, enemy }) x.BestRank = Math.Min(x.BestRank, Ranked(y => y.PvpPoint).IndexOf(x) + 1);
			p.LastPvpLogId = ++s_pvpLogId;
			p.LastPvpResult = win ? "win" : "lose";
			p.PvpTeams[p.LastPvpLogId] = LoggedTeam(p, p.LastPvpResult);
			enemy.PvpTeams[p.LastPvpLogId] = LoggedTeam(enemy, win ? "lose" : "win");
			Dictionary<string, object> log = enemy.RankingJson(Ranked(x => x.PvpPoint).IndexOf(enemy) + 1);
			log["lastPvpLogId"] = p.LastPvpLogId;
			log["pvpResult"] = win ? "win" : "lose";
			log["pvpPoint"] = p.PvpPoint;
			p.PvpLogs.Insert(0, log);
		}

		static Dictionary<string, object> LoggedTeam(Player p, string result)
		{
			return new Dictionary<string, object>
			{
				{ "pvpResult", result },
				{ "pvpDragonSlotHistory", p.CurrentDragonSlots.OrderBy(s => s.Key).Select(s => p.Find("dragon", s.Value)).Where(d => d != null).Select(d => (object)p.Json(d)).ToList() },
				{ "pvpItemSlotHistory", p.ItemSlots.Where(s => p.Find("item", s.Value) != null).ToDictionary(s => "slot" + (s.Key + 1), s => (object)p.Find("item", s.Value).Id) },
			};
		}
	}
}

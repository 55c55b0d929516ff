// Server stand-in: game rules computed from the tables (stats, levels, stage waves and drops).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public static class Rules
	{
		public const int WavesPerStage = 5;
		static readonly string[] LootTypes = { "Enchant", "Element", "ElementPiece", "EggPiece" };

		public static string SoulStats(int soulId)
		{
			Dictionary<string, object> row = Tables.Row("Soul", soulId);
			int grade = Math.Max(1, Tables.Int(row, "Grade"));
			return string.Format("HP:1:f:{0}/Attack:1:p:{1}", 10 * grade, 2 * grade);
		}

		public static Dictionary<string, object> DragonRow(int id)
		{
			return Tables.Row("Dragon", id) ?? Tables.Row("dragons", id);
		}

		public static float DragonPower(Inv dragon)
		{
			Dictionary<string, object> row = DragonRow(dragon.Id);
			return (float)(Tables.Double(row, "HP") + dragon.Hp + 5 * (Tables.Double(row, "Attack") + dragon.Attack) + 3 * (Tables.Double(row, "Defence") + dragon.Defence));
		}

		/// <summary>One enchant step: +10 HP, +1 attack, +1 defence and one random side stat, like the client's offline rule.</summary>
		public static void EnchantUp(Inv dragon)
		{
			dragon.Enchant++;
			dragon.Hp += 10;
			dragon.Attack++;
			dragon.Defence++;
			switch (Tables.Random(0, 5))
			{
				case 0: dragon.Accuracy++; break;
				case 1: dragon.Evasion++; break;
				case 2: dragon.Skill++; break;
				case 3: dragon.Fixed++; break;
			}
		}

		public static long ExpToLevelUp(int level)
		{
			Dictionary<string, object> row = Tables.Rows("Level", "Levels").FirstOrDefault(r => Tables.Int(r, "ID", "Level") == level);
			long exp = (long)Tables.Double(row, "Exp");
			return 0 < exp ? exp : 100L * level;
		}

		/// <summary>Adds exp and levels up as the Level table says; true if the level changed.</summary>
		public static bool GainExp(Player p, long exp)
		{
			bool levelUp = false;
			p.Exp += exp;
			while (ExpToLevelUp(p.Level) <= p.Exp)
			{
				p.Exp -= ExpToLevelUp(p.Level);
				p.Level++;
				levelUp = true;
			}
			return levelUp;
		}

		public static List<Dictionary<string, object>> Stages
		{
			get { return Tables.Rows("Stage", "stages"); }
		}

		public static int FirstStageId
		{
			get { return Stages.Count == 0 ? 1 : Stages.Min(r => Tables.Id(r)); }
		}

		/// <summary>A wave of the stage (battleinfo.monsters): the Stage row's monster ids, else the Monster table; gold, exp and drops from the rows, drops rolled on their rate.</summary>
		public static List<Dictionary<string, object>> MakeWave(int stageId, int wave)
		{
			Dictionary<string, object> stage = Tables.Row("Stage", stageId);
			List<int> ids = Tables.Ints(stage, "Monsters", "MonsterIds", "MonsterIDs", "Monster");
			if (ids.Count == 0)
			{
				ids = Tables.Rows("Monster").Select(r => Tables.Id(r)).Take(3).ToList();
			}
			string type = StageType(stageId);
			if (type == "Gold" || type == "Infinity")
			{
				// Dungeon and tower waves grow by one monster a wave (up to eight), so a run ends when the team falls.
				int baseCount = ids.Count;
				for (int i = 1; i < Math.Min(wave, 8); i++) ids.Add(ids[i % baseCount]);
			}
			int bossId = Tables.Int(stage, "BossID", "BossId");
			if (0 < bossId && wave % WavesPerStage == 0)
			{
				ids.Add(bossId);
			}
			List<int> loot = Tables.Rows("Item").Where(r => LootTypes.Contains(Tables.Str(r, "ItemType"))).Select(r => Tables.Id(r)).ToList();
			List<Dictionary<string, object>> monsters = new List<Dictionary<string, object>>();
			for (int i = 0; i < ids.Count; i++)
			{
				Dictionary<string, object> row = Tables.Row("Monster", ids[i]);
				bool boss = Tables.Bool(row, "IsBoss", "Boss") || ids[i] == bossId;
				int gold = Tables.Int(row, "Gold", "RewardGold", "Price");
				int exp = Tables.Int(row, "Exp", "RewardExp");
				List<object> items = new List<object>();
				int dropId = Tables.Int(row, "DropItemId", "DropItemID", "DropItem");
				double rate = Tables.Double(row, "DropRate");
				if (dropId == 0)
				{
					dropId = Tables.Int(stage, "DropItemId", "DropItemID", "DropItem");
					rate = Tables.Double(stage, "DropRate");
				}
				if (dropId == 0 && 0 < loot.Count)
				{
					dropId = loot[Tables.Random(0, loot.Count)];
					rate = boss ? 1 : 0.15;
				}
				if (0 < dropId && Tables.Roll(rate))
				{
					items.Add(dropId);
				}
				monsters.Add(new Dictionary<string, object>
				{
					{ "monsterId", ids[i] }, { "isBoss", boss }, { "gold", (0 < gold ? gold : 10 * stageId + wave) * (boss ? 3 : 1) },
					{ "exp", 0 < exp ? exp : 5 * stageId }, { "diamond", boss && Tables.Roll(0.1) ? 1 : 0 }, { "boxType", items.Count == 0 ? 0 : 1 }, { "items", items },
				});
			}
			return monsters;
		}

		public static string StageType(int stageId)
		{
			return Tables.Str(Tables.Row("Stage", stageId), "StageType", "stageType", "Type");
		}
	}
}

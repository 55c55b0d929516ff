/*
 * Keeps parsed spirit level-up rows in one static list that all SpiritLevelUpTable instances
 * share. loadDatas passes the table name to the base loader and InsertData rebuilds the list. The
 * lookups find a row by id or by a level and grade pair, and report the highest level a grade
 * reaches.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpiritLevelUpTable : Lorneren.DataTable
{
    static List<SpiritLevelUpData> s_datas = new List<SpiritLevelUpData>();
    public static List<SpiritLevelUpData> Datas { get { return s_datas; } }

    const string tableName = "LevelForSoul";
    public SpiritLevelUpTable()
    {
    }

    public void loadDatas()
    {
        base.LoadLocalFile(tableName, true);
    }

    public override void InsertData(List<JSONObject> datas)
    {
        if (datas != null)
        {
            Datas.Clear();
            for (int i = 0; i < datas.Count; i++)
            {
                SpiritLevelUpData data = new SpiritLevelUpData(datas[i]);
                if (!Datas.Contains(data))
                {
                    Datas.Add(data);
                }
            }
        }
    }

    /// <summary>
    /// Returns the first row with the id in load order, or null when none matches.
    /// </summary>
    public static SpiritLevelUpData GetData(int id)
    {
        for (int i = 0; i < Datas.Count; i++)
        {
            if (Datas[i].id == id)
            {
                return Datas[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first row whose level and grade both match, or null when the pair is absent.
    /// </summary>
    public static SpiritLevelUpData GetData(int level, int grade)
    {
        for (int i = 0; i < Datas.Count; i++)
        {
            if (Datas[i].level == level && Datas[i].grade == grade)
            {
                return Datas[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the highest level among the rows of the given grade. For example, grade 2 rows at
    /// levels 1 to 40 give 40, while a grade with no rows gives 0, as does one whose levels are all
    /// 0 or below.
    /// </summary>
    public static int GetMaxLevel(int grade)
    {
        int maxLevel = 0;

        for (int i = 0; i < Datas.Count; i++)
        {
            if (Datas[i].grade == grade && maxLevel < Datas[i].level)
            {
                maxLevel = Datas[i].level;
            }
        }

        return maxLevel;
    }
}

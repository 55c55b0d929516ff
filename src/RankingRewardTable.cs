/*
 * Keeps parsed ranking reward rows in one static list that all RankingRewardTable instances share.
 * loadDatas passes the table name to the base loader, InsertData rebuilds the list, and GetData
 * finds a row by id.
 */
using System.Collections.Generic;
using UnityEngine;

public class RankingRewardTable : Lorneren.DataTable
{
    static List<RankingRewardData> s_datas = new List<RankingRewardData>();
    public static List<RankingRewardData> Datas { get { return s_datas; } }

    const string tableName = "pvpReward";
    public RankingRewardTable()
    {
    }

    public void loadDatas()
    {
        base.LoadLocalFile(tableName, true);
    }

    public override void InsertData(List<JSONObject> datas)
    {
        // The list is cleared before the null test, so a null row list leaves this table empty
        // instead of keeping the earlier rows.
        Datas.Clear();
        if (datas != null)
        {
            for (int i = 0; i < datas.Count; i++)
            {
                RankingRewardData data = new RankingRewardData(datas[i]);
                if (!Datas.Contains(data))
                {
                    Datas.Add(data);
                }
            }
        }
    }

    public static RankingRewardData GetData(int id)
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
}

/*
 * Keeps parsed spirit gacha rows in one static list that all SpiritGachaTable instances share.
 * loadDatas passes the table name to the base loader, InsertData rebuilds the list from JSON rows,
 * and GetData finds a row by id.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpiritGachaTable : Lorneren.DataTable
{
    static List<SpiritGachaData> s_datas = new List<SpiritGachaData>();
    public static List<SpiritGachaData> Datas { get { return s_datas; } }

    const string tableName = "SpiritGacha";
    public SpiritGachaTable()
    {
    }

    public void loadDatas()
    {
        base.LoadLocalFile(tableName, true);
    }

    public override void InsertData(List<JSONObject> datas)
    {
        // A null row list keeps the previous rows, while an empty one clears them.
        if (datas != null)
        {
            Datas.Clear();
            for (int i = 0; i < datas.Count; i++)
            {
                SpiritGachaData data = new SpiritGachaData(datas[i]);
                if (!Datas.Contains(data))
                {
                    Datas.Add(data);
                }
            }
        }
    }

    public static SpiritGachaData GetData(int id)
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

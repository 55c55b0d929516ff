/*
 * Keeps parsed spirit growth rows in one static list that all SpiritGrowthTable instances share.
 * loadDatas passes the table name to the base loader and InsertData rebuilds the list. GetData
 * finds a row by id, and GetEnchantData returns the row with id 1, cached after the first time it
 * is found.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpiritGrowthTable : Lorneren.DataTable
{
    static List<SpiritGrowthData> s_datas = new List<SpiritGrowthData>();
    /// <summary>
    /// Caches the row with id 1 for GetEnchantData. InsertData does not reset it, so after a reload
    /// it still refers to the object found earlier.
    /// </summary>
    static SpiritGrowthData m_enchantData = null;
    public static List<SpiritGrowthData> Datas { get { return s_datas; } }

    const string tableName = "SoulGrowth";
    public SpiritGrowthTable()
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
                SpiritGrowthData data = new SpiritGrowthData(datas[i]);
                if (!Datas.Contains(data))
                {
                    Datas.Add(data);
                }
            }
        }
    }

    public static SpiritGrowthData GetData(int id)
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
    /// The first call that finds id 1 stores that row. While no such row exists the cache stays
    /// null, so each call scans the list again and returns null.
    /// </summary>
    public static SpiritGrowthData GetEnchantData()
    {
        if (m_enchantData == null)
        {
            for (int i = 0; i < Datas.Count; i++)
            {
                if(Datas[i].id == 1)
                {
                    m_enchantData = Datas[i];
                    return m_enchantData;
                }
            }
        }
        return m_enchantData;
    }
}

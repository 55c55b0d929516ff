/*
 * Keeps parsed spirit enchant rows in one static list that all SpiritEnchantTable instances share.
 * loadDatas passes the table name to the base loader and InsertData rebuilds the list. Rows can
 * then be found by id or by an enchant level and grade pair.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpiritEnchantTable : Lorneren.DataTable
{
    static List<SpiritEnchantData> s_datas = new List<SpiritEnchantData>();
    public static List<SpiritEnchantData> Datas { get { return s_datas; } }

    const string tableName = "SoulEnchant";
    public SpiritEnchantTable()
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
                SpiritEnchantData data = new SpiritEnchantData(datas[i]);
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
    public static SpiritEnchantData GetData(int id)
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
    /// Returns the first row in load order that matches both the enchant level and the grade, or
    /// null when the pair is absent. For example, enchant 3 with grade 2 matches only a row that
    /// holds both values.
    /// </summary>
    public static SpiritEnchantData GetData(int enchant, int grade)
    {
        for (int i = 0; i < Datas.Count; i++)
        {
            if (Datas[i].Enchant == enchant && Datas[i].Grade == grade)
            {
                return Datas[i];
            }
        }

        return null;
    }
}

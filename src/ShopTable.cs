/*
 * Keeps parsed shop rows in one static list that all ShopTable instances share. loadDatas passes
 * the table name to the base loader and InsertData rebuilds the list from JSON rows. Rows can then
 * be fetched one at a time by id, or as a new list filtered by product type.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopTable : Lorneren.DataTable
{
    static List<ShopData> s_datas = new List<ShopData>();
    public static List<ShopData> Datas { get { return s_datas; } }

    const string tableName = "Shop";
    public ShopTable()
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
                ShopData data = new ShopData(datas[i]);
                if (!Datas.Contains(data))
                {
                    Datas.Add(data);
                }
            }
        }
    }

    /// <summary>
    /// Returns the first row in load order with the id, or null when none matches.
    /// </summary>
    public static ShopData GetData(int id)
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
    /// Builds a new list of every row whose type equals the argument, in table order. The list is
    /// empty when nothing matches, and changing it does not change Datas.
    /// </summary>
    public static List<ShopData> GetData(ShopData.Type type)
    {
        List<ShopData> list = new List<ShopData>();

        for (int i = 0; i < Datas.Count; i++)
        {
            if (Datas[i].type == type)
            {
                list.Add(Datas[i]);
            }
        }

        return list;
    }
}

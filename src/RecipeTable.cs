/*
 * Keeps parsed recipe rows in one static list that all RecipeTable instances share. loadDatas
 * passes the table name to the base loader, InsertData rebuilds the list from JSON rows, and
 * GetData finds a row by id.
 */
using System.Collections.Generic;
using UnityEngine;

public class RecipeTable : Lorneren.DataTable
{
    static List<RecipeData> s_datas = new List<RecipeData>();
    public static List<RecipeData> Datas { get { return s_datas; } }

    const string tableName = "recipes";
    public RecipeTable()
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
                RecipeData data = new RecipeData(datas[i]);
                if (!Datas.Contains(data))
                {
                    Datas.Add(data);
                }
            }
        }
    }

    public static RecipeData GetData(int id)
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

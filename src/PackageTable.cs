/*
 * Keeps parsed package rows in one static list that all PackageTable instances share. loadDatas
 * passes the table name to the base file loader, InsertData replaces the list with a PackageData
 * built from each JSON row, and GetData finds a row by id.
 */
using System.Collections.Generic;
using UnityEngine;

public class PackageTable : Lorneren.DataTable
{
    static List<PackageData> s_datas = new List<PackageData>();
    public static List<PackageData> Datas { get { return s_datas; } }

    const string tableName = "packages";
    public PackageTable()
    {
    }

    public void loadDatas()
    {
        base.LoadLocalFile(tableName, true);
    }

    public override void InsertData(List<JSONObject> datas)
    {
        // A null row list keeps the previous rows, while an empty list clears them.
        if (datas != null)
        {
            Datas.Clear();
            for (int i = 0; i < datas.Count; i++)
            {
                PackageData data = new PackageData(datas[i]);
                if (!Datas.Contains(data))
                {
                    Datas.Add(data);
                }
            }
        }
    }

    public static PackageData GetData(int id)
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

/*
 * Keeps parsed quest rows in one static list that all QuestTable instances share. loadDatas passes
 * the table name to the base loader, InsertData rebuilds the list from JSON rows, and GetData
 * looks a row up by id.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestTable : Lorneren.DataTable
{
    static List<QuestData> s_datas = new List<QuestData>();
    public static List<QuestData> Datas { get { return s_datas; } }

    const string tableName = "Quests";
    public QuestTable()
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
                QuestData data = new QuestData(datas[i]);
                if (!Datas.Contains(data))
                {
                    Datas.Add(data);
                }
            }
        }
    }

    /// <summary>
    /// Linear scan in insertion order that returns the first row with the id, or null when none
    /// matches.
    /// </summary>
    public static QuestData GetData(int id)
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

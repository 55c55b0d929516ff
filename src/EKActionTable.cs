/*
 * Keeps one static map from action key to EKActionData, filled from three files in order. Rows
 * without a key are skipped. A row whose key already exists updates that entry in place, so the
 * later file's values win.
 */
using System.Collections.Generic;
using UnityEngine;
using Lorneren;




public class EKActionTable : DataTable
{
    public static Dictionary<string, EKActionData> actionDatas => s_actionDatas;
    private static Dictionary<string, EKActionData> s_actionDatas = new Dictionary<string, EKActionData>();

    public static EKActionData GetData(string key)
    {
        // Returns null for unknown keys rather than throwing.
        if (!s_actionDatas.ContainsKey(key))
        {
            return null;
        }

        return s_actionDatas[key];
    }

    public static void LoadTable()
    {
        // Cleared first so a reload drops keys that no longer appear in any file.
        s_actionDatas.Clear();

        EKActionTable dataTable = new EKActionTable();
        dataTable.LoadFile("basicAction");
        dataTable.LoadFile("buffAction");
        dataTable.LoadFile("debuffAction");

    }

    public override void InsertData(List<JSONObject> datas)
    {
        for (int i = 0; i < datas.Count; i++)
        {
            if (datas[i].Get("key") != null && datas[i].GetString("key") != string.Empty)
            {
                EKActionData actionData = new EKActionData(datas[i]);
                if (!s_actionDatas.ContainsKey(actionData.key))
                {
                    s_actionDatas.Add(actionData.key, actionData);
                }
                else
                {
                    s_actionDatas[actionData.key].Update(datas[i]);
                }
            }
        }
    }
}

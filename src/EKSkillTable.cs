/*
 * Keeps a static map from skill key to EKSkillData, loaded from one file. InsertData treats a row
 * without a key as a continuation of the last keyed row, so one skill spans consecutive rows.
 */
using System.Collections.Generic;
using UnityEngine;
using Lorneren;


/// <summary>
/// 스킬 데이터 테이블
/// </summary>
public class EKSkillTable : DataTable
{
    /// <summary>
    /// 스킬 데이터
    /// </summary>
    public static Dictionary<string, EKSkillData> skillDatas => s_skillDatas;
    private static Dictionary<string, EKSkillData> s_skillDatas = new Dictionary<string, EKSkillData>();

    public static EKSkillData GetSkillData(string id)
    {
        if(!s_skillDatas.ContainsKey(id))
        {
            return null;
        }

        return skillDatas[id];
    }

    public static void LoadTable()
    {
        s_skillDatas.Clear();

        EKSkillTable dataTable = new EKSkillTable();
        dataTable.LoadFile("skills");
    }

    public override void InsertData(List<JSONObject> datas)
    {
        // Clears the map on each call, so only rows from the latest batch remain.
        skillDatas.Clear();

        string key = string.Empty;

        for (int i = 0; i < datas.Count; i++)
        {
            if (datas[i].Get("key") != null && datas[i].GetString("key") != string.Empty)
            {
                key = datas[i].GetString("key");
            }

            // For example, rows A, blank, B, blank give skill A two parts and skill B two parts. A
            // keyless row before any keyed row is skipped.
            if (key != string.Empty)
            {
                // A new EKSkillData is built for every row, but for a known key only the Update on
                // the stored instance is kept.
                EKSkillData skillData = new EKSkillData(datas[i]);
                if (!s_skillDatas.ContainsKey(key))
                {
                    s_skillDatas.Add(key, skillData);
                }
                else
                {
                    s_skillDatas[key].Update(datas[i]);
                }
            }
        }
    }
}

/*
 * Keeps the team bonus rows in one static list shared by every instance. InsertData replaces the
 * list from JSON rows, and GetData returns the first row with an id, or null when none matches.
 */
using System.Collections.Generic;

/// <summary>
/// Static list of team bonuses, referenced by the dragons' Buff_ID column.
/// </summary>
public class TeamBuffTable : Lorneren.DataTable
{
    private static List<TeamBuffData> s_datas = new List<TeamBuffData>();

    public static List<TeamBuffData> Datas
    {
        get
        {
            return s_datas;
        }
    }

    public override void InsertData(List<JSONObject> datas)
    {
        // A null list keeps the old rows.
        if (datas != null)
        {
            Datas.Clear();
            for (int i = 0; i < datas.Count; i++)
                Datas.Add(new TeamBuffData(datas[i]));
        }
    }

    public static TeamBuffData GetData(int id)
    {
        for (int i = 0; i < Datas.Count; i++)
            if (Datas[i].id == id)
                return Datas[i];
        return null;
    }
}

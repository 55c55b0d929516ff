/*
 * Keeps the zimon upgrade rows in one static list shared by every instance. InsertData replaces
 * the list from JSON rows. GetDataWithLevel matches the Level field, not the list position, and
 * returns the first match, or null.
 */
using System.Collections.Generic;

/// <summary>
/// Static list of zimon upgrade levels; its row count is the maximum level.
/// </summary>
public class ZimonUpgradeTable : Lorneren.DataTable
{
    private static List<ZimonUpgradeData> s_datas = new List<ZimonUpgradeData>();

    public static List<ZimonUpgradeData> Datas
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
                Datas.Add(new ZimonUpgradeData(datas[i]));
        }
    }

    public static ZimonUpgradeData GetDataWithLevel(int level)
    {
        for (int i = 0; i < Datas.Count; i++)
            if (Datas[i].Level == level)
                return Datas[i];
        return null;
    }
}

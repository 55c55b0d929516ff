/*
 * Keeps the zimon upgrade material rows in one static list shared by every instance. InsertData
 * replaces the list from JSON rows, and GetData returns the first row whose Stat matches, or null.
 */
using System.Collections.Generic;

/// <summary>
/// Static list of zimon upgrade materials, one row per stat.
/// </summary>
public class ZimonUpgradeMaterialTable : Lorneren.DataTable
{
    private static List<ZimonUpgradeMaterialData> s_datas = new List<ZimonUpgradeMaterialData>();

    public static List<ZimonUpgradeMaterialData> Datas
    {
        get
        {
            return s_datas;
        }
    }

    public override void InsertData(List<JSONObject> datas)
    {
        // A null list keeps the old rows. If two rows share a stat, GetData finds only the first.
        if (datas != null)
        {
            Datas.Clear();
            for (int i = 0; i < datas.Count; i++)
                Datas.Add(new ZimonUpgradeMaterialData(datas[i]));
        }
    }

    public static ZimonUpgradeMaterialData GetData(DragonStatus stat)
    {
        for (int i = 0; i < Datas.Count; i++)
            if (Datas[i].Stat == stat)
                return Datas[i];
        return null;
    }
}

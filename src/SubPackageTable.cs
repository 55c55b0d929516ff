/*
 * Keeps the sub-reward rows in one static list shared by every instance. InsertData replaces the
 * list from JSON rows, and GetData returns the first row with an id, or null.
 */
using System.Collections.Generic;

/// <summary>
/// Static list of package sub-rewards.
/// </summary>
public class SubPackageTable : Lorneren.DataTable
{
    private static List<SubPackageData> s_datas = new List<SubPackageData>();

    public static List<SubPackageData> Datas
    {
        get
        {
            return s_datas;
        }
    }

    public override void InsertData(List<JSONObject> datas)
    {
        // A null list keeps the old rows, while an empty one clears them.
        if (datas != null)
        {
            Datas.Clear();
            for (int i = 0; i < datas.Count; i++)
                Datas.Add(new SubPackageData(datas[i]));
        }
    }

    public static SubPackageData GetData(int id)
    {
        for (int i = 0; i < Datas.Count; i++)
            if (Datas[i].id == id)
                return Datas[i];
        return null;
    }
}

/*
 * Static table of spirit material rows built from JSON. InsertData replaces every row, while a
 * null input keeps the old ones. GetData returns the first row matching both type and grade.
 */
using System.Collections.Generic;

/// <summary>
/// Static spirit cost table, one row per action type and grade.
/// </summary>
public class SpiritMaterialTable : Lorneren.DataTable
{
    private static List<SpiritMaterialData> s_datas = new List<SpiritMaterialData>();

    public static List<SpiritMaterialData> Datas
    {
        get
        {
            return s_datas;
        }
    }

    public override void InsertData(List<JSONObject> datas)
    {
        if (datas != null)
        {
            Datas.Clear();
            for (int i = 0; i < datas.Count; i++)
                Datas.Add(new SpiritMaterialData(datas[i]));
        }
    }

    public static SpiritMaterialData GetData(SpiritMaterialData.Type type, int grade)
    {
        for (int i = 0; i < Datas.Count; i++)
            if (Datas[i].type == type && Datas[i].grade == grade)
                return Datas[i];
        // Returns null when no row matches, so callers must check.
        return null;
    }
}

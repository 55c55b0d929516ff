/*
 * Static table of spirit rows built from JSON. InsertData replaces the rows unless the input is
 * null. GetData returns the first row with the given id, or null.
 */
using System.Collections.Generic;

/// <summary>
/// Static list of spirit (soul) rows.
/// </summary>
public class SpiritTable : Lorneren.DataTable
{
    private static List<SpiritData> s_datas = new List<SpiritData>();

    public static List<SpiritData> Datas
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
                Datas.Add(new SpiritData(datas[i]));
        }
    }

    public static SpiritData GetData(int id)
    {
        for (int i = 0; i < Datas.Count; i++)
            if (Datas[i].id == id)
                return Datas[i];
        return null;
    }
}

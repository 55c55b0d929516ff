/*
 * Keeps the dragons table as a static list of DragonData and finds entries by id with a linear
 * scan that returns null when nothing matches.
 */
using System.Collections.Generic;

public class DragonTable : Lorneren.DataTable
{
    private const string tableName = "dragons";

    private static List<DragonData> s_datas = new List<DragonData>();

    public static List<DragonData> Datas
    {
        get
        {
            return s_datas;
        }
    }

    public void loadDatas()
    {
        this.LoadLocalFile(tableName, true);
    }

    /// <summary>
    /// A null input keeps the current list, while an empty list clears it. Each row becomes a
    /// DragonData built through its own Init.
    /// </summary>
    public override void InsertData(List<JSONObject> datas)
    {
        if (datas != null)
        {
            Datas.Clear();
            for (int i = 0; i < datas.Count; i++)
            {
                var DragonData = new DragonData(datas[i]);
                if (!Datas.Contains(DragonData))
                    Datas.Add(DragonData);
            }
        }
    }

    public static DragonData GetData(int id)
    {
        for (int i = 0; i < Datas.Count; i++)
            if (Datas[i].id == id)
                return Datas[i];
        return null;
    }
}

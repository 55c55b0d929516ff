/*
 * Static table of stage rows. loadDatas asks the base DataTable to load the local "stages" file.
 * InsertData replaces the rows unless the input is null. GetData returns the first row with a
 * matching id.
 */
using System.Collections.Generic;

/// <summary>
/// Static list of stage rows loaded from "stages".
/// </summary>
public class StageTable : Lorneren.DataTable
{
    private const string tableName = "stages";

    private static List<StageData> s_datas = new List<StageData>();

    public static List<StageData> Datas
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

    public override void InsertData(List<JSONObject> datas)
    {
        if (datas != null)
        {
            Datas.Clear();
            for (int i = 0; i < datas.Count; i++)
                Datas.Add(new StageData(datas[i]));
        }
    }

    public static StageData GetData(int id)
    {
        for (int i = 0; i < Datas.Count; i++)
            if (Datas[i].id == id)
                return Datas[i];
        // Null when the id is unknown; StageUI relies on this to ignore bad ids.
        return null;
    }
}

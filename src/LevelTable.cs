/*
 * Keeps the Levels table in a static list of LevelData, rebuilt on each non-null InsertData batch,
 * and returns the first row with a given id or null.
 */
using System.Collections.Generic;

public class LevelTable : Lorneren.DataTable
{
    private const string tableName = "Levels";

    private static List<LevelData> s_datas = new List<LevelData>();

    public static List<LevelData> Datas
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
            {
                var dataEntity = new LevelData(datas[i]);
                if (!Datas.Contains(dataEntity))
                    Datas.Add(dataEntity);
            }
        }
    }

    /// <summary>
    /// The search is by id rather than list position, so row order matters only when ids repeat.
    /// </summary>
    public static LevelData GetData(int id)
    {
        for (int i = 0; i < Datas.Count; i++)
            if (Datas[i].id == id)
                return Datas[i];
        return null;
    }
}

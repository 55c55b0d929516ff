/*
 * Keeps the emoticons table in a static list shared by every instance, replacing it on each
 * non-null InsertData batch and looking rows up by id.
 */
using System.Collections.Generic;

public class EmoticonTable : Lorneren.DataTable
{
    private const string tableName = "emoticons";

    private static List<EmoticonData> s_datas = new List<EmoticonData>();

    public static List<EmoticonData> Datas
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
    /// Each row is newly built, so whether Contains drops it depends on how EmoticonData defines
    /// equality.
    /// </summary>
    public override void InsertData(List<JSONObject> datas)
    {
        if (datas != null)
        {
            Datas.Clear();
            for (int i = 0; i < datas.Count; i++)
            {
                var dataEntity = new EmoticonData(datas[i]);
                if (!Datas.Contains(dataEntity))
                    Datas.Add(dataEntity);
            }
        }
    }

    public static EmoticonData GetData(int id)
    {
        for (int i = 0; i < Datas.Count; i++)
            if (Datas[i].id == id)
                return Datas[i];
        return null;
    }
}

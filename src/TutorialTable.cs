/*
 * Keeps the tutorial step rows in one static list shared by every instance. InsertData replaces
 * the list from JSON rows, and GetData returns the first row with an id, or null when none
 * matches.
 */
using System.Collections.Generic;

/// <summary>
/// Static list of tutorial steps, looked up by the current tutorial id.
/// </summary>
public class TutorialTable : Lorneren.DataTable
{
    private static List<TutorialData> s_datas = new List<TutorialData>();

    public static List<TutorialData> Datas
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
                Datas.Add(new TutorialData(datas[i]));
        }
    }

    public static TutorialData GetData(int id)
    {
        for (int i = 0; i < Datas.Count; i++)
            if (Datas[i].id == id)
                return Datas[i];
        return null;
    }
}

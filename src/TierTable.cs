/*
 * Keeps PvP tier rows in one static list shared by all instances: InsertData rebuilds it, GetData
 * finds a row by id.
 */
using System.Collections.Generic;

/// <summary>
/// Static list of PvP tiers; RANK_FIRST_ID is the tier of the first-ranked player.
/// </summary>
public class TierTable : Lorneren.DataTable
{
    public const int RANK_FIRST_ID = 1;

    private static List<TierData> s_datas = new List<TierData>();

    public static List<TierData> Datas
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
            // Emptied first, so a reload replaces rows; a null batch keeps the old ones.
            Datas.Clear();
            for (int i = 0; i < datas.Count; i++)
                Datas.Add(new TierData(datas[i]));
        }
    }

    public static TierData GetData(int id)
    {
        // Linear scan where the first matching id wins; null if none.
        for (int i = 0; i < Datas.Count; i++)
            if (Datas[i].id == id)
                return Datas[i];
        return null;
    }
}

/*
 * Keeps the dragonEnchant rows in a static list shared by all instances. InsertData clears and
 * refills it for any non-null batch, and lookups scan it linearly by id or by level and enchant
 * type.
 */
using System.Collections.Generic;

public class DragonEnchantTable : Lorneren.DataTable
{
    private const string tableName = "dragonEnchant";

    private static List<DragonEnchantData> s_datas = new List<DragonEnchantData>();

    public static List<DragonEnchantData> Datas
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
                var dragonData = new DragonEnchantData(datas[i]);
                if (!Datas.Contains(dragonData))
                    Datas.Add(dragonData);
            }
        }
    }

    public static DragonEnchantData GetData(int id)
    {
        for (int i = 0; i < Datas.Count; i++)
            if (Datas[i].id == id)
                return Datas[i];
        return null;
    }

    /// <summary>
    /// Returns the first row that has both the level and the type, or null if none does. Rows whose
    /// Type key was missing hold EnchantType.None and match only that type.
    /// </summary>
    public static DragonEnchantData GetData(int level, EnchantType type)
    {
        for (int i = 0; i < Datas.Count; i++)
            if (Datas[i].Level == level && Datas[i].type == type)
                return Datas[i];
        return null;
    }
}

/*
 * Keeps the items table in a static list and offers three linear lookups, each returning the first
 * match or null: by id, by ItemType, and by ItemType together with Elemental.
 */
using System.Collections.Generic;

public class ItemTable : Lorneren.DataTable
{
    private const string tableName = "items";

    private static List<ItemData> s_datas = new List<ItemData>();

    public static List<ItemData> Datas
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
    /// A null batch leaves the list as it was; otherwise the list is cleared before it is rebuilt.
    /// </summary>
    public override void InsertData(List<JSONObject> datas)
    {
        if (datas != null)
        {
            Datas.Clear();
            for (int i = 0; i < datas.Count; i++)
            {
                var itemData = new ItemData(datas[i]);
                if (!Datas.Contains(itemData))
                    Datas.Add(itemData);
            }
        }
    }

    public static ItemData GetData(int id)
    {
        for (int i = 0; i < Datas.Count; i++)
            if (Datas[i].id == id)
                return Datas[i];
        return null;
    }

    /// <summary>
    /// Only the first item of that type in table order is returned, so later items of the same type
    /// cannot be reached through this overload.
    /// </summary>
    public static ItemData GetData(ItemType type)
    {
        for (int i = 0; i < Datas.Count; i++)
            if (Datas[i].itemType == type)
                return Datas[i];
        return null;
    }

    public static ItemData GetData(ItemType type, Elemental elemental)
    {
        for (int i = 0; i < Datas.Count; i++)
            if (Datas[i].itemType == type && Datas[i].elemental == elemental)
                return Datas[i];
        return null;
    }
}

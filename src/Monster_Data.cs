/*
 * Wraps monster rows for the game. MonsterData builds on UnitData, fills in a default hit effect
 * when none is set, and loads its model prefab by path. MonsterTable keeps every parsed row in one
 * static list that all table instances share. loadDatas hands the table name to the base file
 * loader, InsertData rebuilds the list from JSON rows, and GetData scans the list by id.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterData : UnitData
{
    /// <summary>
    /// Without data the base is built from null and Init is skipped, so the fields keep their
    /// defaults until Init or Update runs.
    /// </summary>
    public MonsterData(JSONObject data = null) : base(null)
    {
        if (data != null)
            Init(data);
    }

    /// <summary>
    /// The prefab path is DD/Monster/ followed by the name GetModelName returns for the given
    /// enchant value, loaded with no asset bundle type.
    /// </summary>
    public override GameObject GetModelPrefab(int enchant = 0)
    {
        return ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.None, string.Format("DD/Monster/{0}", this.GetModelName(enchant)));
    }

    public override void Init(JSONObject data)
    {
        base.Init(data);
        setDatas(data);
    }

    public override void Update(JSONObject data)
    {
        base.Update(data);
        setDatas(data);
    }

    /// <summary>
    /// Runs after the base step, so a hit effect already present at that point is kept and only a
    /// null or empty one is replaced by GetDefaultHitEffect.
    /// </summary>
    void setDatas(JSONObject data)
    {
        if (string.IsNullOrEmpty(hitEffect))
        {
            hitEffect = GetDefaultHitEffect();
        }
    }

}

public class MonsterTable : Lorneren.DataTable
{
    static List<MonsterData> s_datas = new List<MonsterData>();
    public static List<MonsterData> Datas { get { return s_datas; } }

    const string tableName = "monsters";
    public MonsterTable()
    {
    }

    public void loadDatas()
    {
        base.LoadLocalFile(tableName, true);
    }

    public override void InsertData(List<JSONObject> datas)
    {
        if (datas != null)
        {
            // A null row list leaves the earlier rows in place, while an empty one clears them.
            Datas.Clear();
            for (int i = 0; i < datas.Count; i++)
            {
                MonsterData data = new MonsterData(datas[i]);
                if (!Datas.Contains(data))
                {
                    Datas.Add(data);
                }
            }
        }
    }

    /// <summary>
    /// Scans in load order and returns the first row with a matching id, or null when none matches.
    /// </summary>
    public static MonsterData GetData(int id)
    {
        for (int i = 0; i < Datas.Count; i++)
        {
            if (Datas[i].id == id)
            {
                return Datas[i];
            }
        }

        return null;
    }
}

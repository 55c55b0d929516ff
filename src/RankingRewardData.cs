/*
 * Holds one ranking reward row, reading rank and diamond from JSON after the base InventoryEntity
 * step on both Init and Update.
 */
using UnityEngine;

public class RankingRewardData : InventoryEntity
{
    public int rank { get; protected set; }
    public int diamond { get; protected set; }
    public RankingRewardData(JSONObject data = null) : base(null)
    {
        if (data != null)
            Init(data);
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

    void setDatas(JSONObject data)
    {
        // Both values are read unconditionally, so each Update overwrites them with whatever
        // GetInt returns for the key.
        rank = data.GetInt("rank");
        diamond = data.GetInt("diamond");
    }
}

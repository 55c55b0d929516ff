/*
 * Holds one quest row whose Target number is read from JSON on both Init and Update, after the
 * base InventoryEntity step.
 */
using UnityEngine;

public class QuestData : InventoryEntity
{
    public int Target { get; protected set; }

    public QuestData(JSONObject data = null) : base(null)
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
        Target = data.GetInt("Target");
    }
}

/*
 * Holds one spirit growth row with four float values (percent, hp, att and def) read after the
 * base RHEntity step on both Init and Update.
 */
using UnityEngine;

public class SpiritGrowthData : RHEntity
{
    public float percentValue { get; protected set; }
    public float hpValue { get; protected set; }
    public float attValue { get; protected set; }
    public float defValue { get; protected set; }

    public SpiritGrowthData(JSONObject data = null) : base(null)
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
        // All four values are read as floats, unconditionally, on each Init and each Update.
        percentValue = data.GetFloat("percentValue");
        hpValue = data.GetFloat("hpValue");
        attValue = data.GetFloat("attValue");
        defValue = data.GetFloat("defValue");
    }
}

/*
 * Holds one spirit enchant row: the enchant level, grade, success rate and needed points. The
 * values are read on both Init and Update after the base RHEntity step.
 */
using UnityEngine;

public class SpiritEnchantData : RHEntity
{
    public int Enchant { get; protected set; }
    public int Grade { get; protected set; }
    public int SuccessRate { get; protected set; }
    public int NeedPoint { get; protected set; }

    public SpiritEnchantData(JSONObject data = null) : base(null)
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
        // The enchant level comes from the Reinforcement column, not from a column named Enchant.
        Enchant = data.GetInt("Reinforcement");
        Grade = data.GetInt("Grade");
        SuccessRate = data.GetInt("SuccessRate");
        NeedPoint = data.GetInt("NeedPoint");
    }
}

/*
 * Holds one spirit level-up row with a level, a grade and an exp value, read after the base
 * RHEntity step on both Init and Update.
 */
using UnityEngine;

public class SpiritLevelUpData : RHEntity
{
    public int level { get; protected set; }
    public int grade { get; protected set; }
    public int exp { get; protected set; }

    public SpiritLevelUpData(JSONObject data = null) : base(null)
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
        level = data.GetInt("level");
        grade = data.GetInt("grade");
        exp = data.GetInt("exp");
    }
}

/*
 * Builds a team bonus row's buff totals from two slash-separated columns read in step, pairing the
 * i-th type with the i-th value. Init and Update both clear the dictionary and rebuild it from the
 * row.
 */
using System.Collections.Generic;

/// <summary>
/// Team bonus row: the buffs it grants, as parallel slash-separated columns, e.g.
/// "BuffTypes": "HP/Attack", "BuffValues": "5/3".
/// </summary>
public class TeamBuffData : RHEntity
{
    public Dictionary<BuffType, float> Datas = new Dictionary<BuffType, float>();

    public TeamBuffData(JSONObject data = null) : base(null)
    {
        if (data != null)
            this.Init(data);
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

    private void setDatas(JSONObject data)
    {
        Datas.Clear();
        string[] types = data.GetString("BuffTypes", string.Empty).Split('/');
        string[] values = data.GetString("BuffValues", string.Empty).Split('/');
        // Pairs stop at the shorter column, so extra types or values are dropped. For example,
        // types "HP/Attack/HP" with values "5/3/2" give HP 7 and Attack 3, because a repeated type
        // adds to its total.
        for (int i = 0; i < types.Length && i < values.Length; i++)
        {
            // A blank BuffTypes column splits into one empty string, which is skipped here, so the
            // row has no buffs.
            if (types[i].Length == 0)
                continue;
            BuffType type = Util.Parse<BuffType>(types[i]);
            float value = float.Parse(values[i], System.Globalization.CultureInfo.InvariantCulture);
            if (Datas.ContainsKey(type))
                Datas[type] += value;
            else
                Datas.Add(type, value);
        }
    }
}

/*
 * Holds one spirit gacha row with a price type and a price, read after the base RHEntity step on
 * both Init and Update.
 */
using UnityEngine;

public class SpiritGachaData : RHEntity
{
    public PriceType priceType { get; protected set; }
    public int price { get; protected set; }

    public SpiritGachaData(JSONObject data = null) : base(null)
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
        // priceType changes only when the column has text, so a blank value keeps the previous
        // type. price is overwritten every time.
        if(!string.IsNullOrEmpty(data.GetString("priceType")))
            priceType = Util.Parse<PriceType>(data.GetString("priceType"));

        price = data.GetInt("price");
    }
}

/// <summary>
/// Holds a level's required experience as a long and its stat reset price, both read on every Init
/// or Update after the inventory fields.
/// </summary>
public class LevelData : InventoryEntity
{
    public LevelData(JSONObject data = null) : base(null)
    {
        if (data != null)
            this.Init(data);
    }

    public long Exp
    {
        get; protected set;
    }

    public int ResetStatPrice
    {
        get; protected set;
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
        Exp = data.GetLong("Exp");
        ResetStatPrice = data.GetInt("ResetStatPrice");
    }
}

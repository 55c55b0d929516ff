/// <summary>
/// PvP tier row: icon, the rank range it covers (text such as "1~10") and its description.
/// </summary>
public class TierData : InventoryEntity
{
    public TierData(JSONObject data = null) : base(null)
    {
        if (data != null)
            this.Init(data);
    }

    public string Range { get; protected set; }

    public override void Init(JSONObject data)
    {
        base.Init(data);
        Range = data.GetString("Range");
    }

    public override void Update(JSONObject data)
    {
        base.Update(data);
        Range = data.GetString("Range");
    }
}

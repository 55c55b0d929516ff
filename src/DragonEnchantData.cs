/// <summary>
/// Holds one enchant step on top of the inventory fields: scroll count, success rate, level and
/// enchant type, set in setDatas after the base Init or Update. EnchantScroll is read every time,
/// SuccessRate and Level change only when their keys exist, and a missing Type resets type to
/// EnchantType.None.
/// </summary>
public class DragonEnchantData : InventoryEntity
{
    public DragonEnchantData(JSONObject data = null) : base(null)
    {
        if (data != null)
            this.Init(data);
    }

    public int Level
    {
        get; protected set;
    }

    public int EnchantScroll
    {
        get; protected set;
    }

    public int EnchantRate
    {
        get; protected set;
    }

    public EnchantType type
    {
        get;
        protected set;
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
        EnchantScroll = data.GetInt("EnchantScroll");

        if (data.Get("SuccessRate") != null)
            EnchantRate = data.GetInt("SuccessRate");

        if (data.Get("Level") != null)
            Level = data.GetInt("Level");

        if (data.Get("Type") != null)
            type = Util.Parse<EnchantType>(data.GetString("Type"));
        else
            type = EnchantType.None;
    }
}

/// <summary>
/// Serves as the base for rows shown as inventory entries, adding icon, background, sort order,
/// price and chat color; subclasses call base.Init or base.Update before reading their own keys.
/// </summary>
public class InventoryEntity : RHEntity
{
    /// <summary>
    /// A null data skips Init, so subclasses that pass null here have Init run once, from their own
    /// constructor, through the most derived override.
    /// </summary>
    public InventoryEntity(JSONObject data = null) : base(null)
    {
        if (data != null)
            this.Init(data);
    }

    public string IconFileName
    {
        get; protected set;
    }

    public string BGFileName
    {
        get; protected set;
    }

    public int SortIndex
    {
        get; protected set;
    }

    public int Price
    {
        get; protected set;
    }

    public string ChatColor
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
        IconFileName = data.GetString("IconFileName");
        BGFileName = data.GetString("BGFileName");
        SortIndex = data.GetInt("SortIndex");
        // Price and ChatColor keep earlier values when their keys are absent, while the other
        // three fields are always overwritten.
        if (data.Get("Price") != null)
            Price = data.GetInt("Price");

        if (data.Get("ChatColor") != null)
            ChatColor = data.GetString("ChatColor");
    }
}

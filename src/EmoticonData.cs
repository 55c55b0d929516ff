/// <summary>
/// Holds an emoticon's icon file, model and skin strings, all read unconditionally after the base
/// Init or Update, so an Update overwrites all three.
/// </summary>
public class EmoticonData : RHEntity
{
    /// <summary>
    /// Init runs only when data is given.
    /// </summary>
    public EmoticonData(JSONObject data = null) : base(null)
    {
        if (data != null)
            this.Init(data);
    }

    public string IconFileName
    {
        get; protected set;
    }

    public string Model
    {
        get; protected set;
    }

    public string Skin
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

        Model = data.GetString("Model");
        Skin = data.GetString("Skin");
    }
}

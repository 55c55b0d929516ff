/// <summary>
/// The material item a zimon stat upgrade consumes, e.g. "Stat": "Accuracy", "MaterialItemID": 601.
/// </summary>
public class ZimonUpgradeMaterialData : ListDataBase
{
    public DragonStatus Stat { get; private set; }
    public int MaterialItemID { get; private set; }
    public string MaterialIconFileName { get; private set; }

    public ZimonUpgradeMaterialData(JSONObject data)
    {
        Stat = Util.Parse<DragonStatus>(data.GetString("Stat"));
        MaterialItemID = data.GetInt("MaterialItemID");
        MaterialIconFileName = data.GetString("MaterialIconFileName");
    }
}

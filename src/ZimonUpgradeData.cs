/// <summary>
/// Zimon stat upgrade level: the stat value at that level, the material count it costs and the
/// enchant a dragon needs for it.
/// </summary>
public class ZimonUpgradeData : ListDataBase
{
    public int Level { get; private set; }
    public float Value { get; private set; }
    public int MaterialValue { get; private set; }
    public int ValidEnchant { get; private set; }

    public ZimonUpgradeData(JSONObject data)
    {
        Level = data.GetInt("Level");
        Value = data.GetFloat("Value");
        MaterialValue = data.GetInt("MaterialValue");
        ValidEnchant = data.GetInt("ValidEnchant");
    }
}

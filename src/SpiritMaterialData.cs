using System.Collections.Generic;

/// <summary>
/// Cost of a spirit action for one grade. Costs are parallel slash-separated columns, e.g.
/// "TakeTypes": "gold/item", "TakeIds": "0/501", "TakeValues": "1000/3".
/// </summary>
public class SpiritMaterialData : ListDataBase
{
    public enum Type
    {
        Point,
        Enchant,
        Evolution,
        LevelUp
    }

    private List<MessageTakeType> m_takeTypes = new List<MessageTakeType>();
    private List<int> m_takeIds = new List<int>();
    private List<int> m_takeValues = new List<int>();

    public Type type { get; private set; }
    public int grade { get; private set; }

    public SpiritMaterialData(JSONObject data)
    {
        type = Util.Parse<Type>(data.GetString("Type"));
        grade = data.GetInt("Grade");

        string[] types = data.GetString("TakeTypes", string.Empty).Split('/');
        string[] ids = data.GetString("TakeIds", string.Empty).Split('/');
        string[] values = data.GetString("TakeValues", string.Empty).Split('/');
        for (int i = 0; i < types.Length && i < ids.Length && i < values.Length; i++)
        {
            if (types[i].Length == 0)
                continue;
            m_takeTypes.Add(Util.Parse<MessageTakeType>(types[i]));
            m_takeIds.Add(int.Parse(ids[i]));
            m_takeValues.Add(int.Parse(values[i]));
        }
    }

    /// <summary>
    /// Amount of the given kind (and item id, for items) this action costs; 0 when not listed.
    /// </summary>
    public int GetValue(MessageTakeType takeType, int id = 0)
    {
        for (int i = 0; i < m_takeTypes.Count; i++)
            if (m_takeTypes[i] == takeType && (takeType != MessageTakeType.item || m_takeIds[i] == id))
                return m_takeValues[i];
        return 0;
    }
}

/// <summary>
/// Sub-reward of a package product: a goal (e.g. player level) and parallel slash-separated reward
/// columns, e.g. "RewardTypes": "item/gold", "RewardIds": "501/0", "RewardValues": "3/1000".
/// </summary>
public class SubPackageData : ListDataBase
{
    public int[] RewardIds = new int[0];

    public int id { get; private set; }
    public int ProductId { get; private set; }
    public int Goal { get; private set; }
    public MessageTakeType[] RewardTypes { get; private set; }
    public int[] RewardValues { get; private set; }

    public SubPackageData(JSONObject data)
    {
        id = data.GetInt("ID");
        ProductId = data.GetInt("ProductId");
        Goal = data.GetInt("Goal");

        string[] types = data.GetString("RewardTypes", string.Empty).Split('/');
        string[] ids = data.GetString("RewardIds", string.Empty).Split('/');
        string[] values = data.GetString("RewardValues", string.Empty).Split('/');
        // Splitting an empty string gives one empty piece, so an empty RewardTypes means zero
        // rewards, not one. The count follows RewardTypes alone; for example, "item/gold" gives 2.
        int count = types[0].Length == 0 ? 0 : types.Length;
        RewardTypes = new MessageTakeType[count];
        RewardIds = new int[count];
        RewardValues = new int[count];
        for (int i = 0; i < count; i++)
        {
            RewardTypes[i] = Util.Parse<MessageTakeType>(types[i]);
            // An id or value column shorter than the types fills with 0, and extra pieces are
            // ignored. A non-numeric or empty piece, as in "501//0", makes int.Parse throw.
            RewardIds[i] = i < ids.Length ? int.Parse(ids[i]) : 0;
            RewardValues[i] = i < values.Length ? int.Parse(values[i]) : 0;
        }
    }
}

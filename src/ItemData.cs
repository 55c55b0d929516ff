/// <summary>
/// Describes one item: type, element, storage, unit, slot, flags, values, grade, limits, combine
/// recipe and buff type, parsed in setDatas after InventoryEntity reads the shared fields.
/// ItemTable looks items up by id, by item type, or by item type with element, reading itemType and
/// elemental as public fields.
/// </summary>
public class ItemData : InventoryEntity
{
    public enum Unit
    {
        Percent,
        Fixed,
        None
    }

    public enum StorageType
    {
        Local,
        Server,
        Synchronization,
        None
    }

    /// <summary>
    /// Unlike the properties below, these are public fields. itemType is overwritten on every
    /// setDatas, while elemental keeps its earlier value when the key is absent or empty.
    /// </summary>
    public ItemType itemType = ItemType.None;
    public Elemental elemental = Elemental.None;

    public ItemData(JSONObject data = null) : base(null)
    {
        if (data != null)
            this.Init(data);
    }

    public StorageType storageType
    {
        get; protected set;
    }

    public Unit unit
    {
        get; protected set;
    }

    public int QuickSlot
    {
        get; protected set;
    }

    public bool PvpValid
    {
        get; protected set;
    }

    public bool Consumable
    {
        get; protected set;
    }

    public float Value
    {
        get; protected set;
    }

    public int SubValue
    {
        get; protected set;
    }

    public int Purchasable
    {
        get; protected set;
    }

    public int Grade
    {
        get; protected set;
    }

    public int Delay
    {
        get; protected set;
    }

    public int Max
    {
        get; protected set;
    }

    public int AutoUse
    {
        get; protected set;
    }

    public bool Important
    {
        get; protected set;
    }

    public int RecipeID
    {
        get; protected set;
    }

    public int CombinePossibleItem
    {
        get; protected set;
    }

    public int CombineMaterialID
    {
        get; protected set;
    }

    public int CombineMaterialCount
    {
        get; protected set;
    }

    public int CombinePrice
    {
        get; protected set;
    }

    public string BuffType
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
        itemType = Util.Parse<ItemType>(data.GetString("ItemType"));
        storageType = Util.Parse<StorageType>(data.GetString("StorageType"));
        // Unit is parsed only when the key exists and its text is longer than one character; an
        // empty or one-character value gives Unit.None.
        unit = data.Get("Unit") != null && 1 < data.GetString("Unit").Length ? Util.Parse<Unit>(data.GetString("Unit")) : Unit.None;
        QuickSlot = data.GetInt("QuickSlot");
        // Only exactly 1 counts as true, so 0, 2 or any other number gives false.
        PvpValid = 1 == data.GetInt("PvpValid");
        Consumable = data.GetBoolean("Consumable");
        Important = data.GetBoolean("Important");
        Value = data.GetFloat("Value");
        SubValue = data.GetInt("SubValue");
        Grade = data.GetInt("Grade", 0);
        Delay = data.GetInt("Delay", 0);
        Max = data.GetInt("MaxValue", 0);
        RecipeID = data.GetInt("RecipeID");
        CombinePossibleItem = data.GetInt("CombinePossibleItem", 0);

        // CombineMaterials has the form "id:count", so "3001:5" sets ID 3001 and count 5. With
        // fewer than two parts, both keep their earlier values, and a non-numeric part makes
        // int.Parse throw.
        if (data.Get("CombineMaterials") != null && 0 < data.GetString("CombineMaterials").Length)
        {
            var materials = data.GetString("CombineMaterials").Split(':');
            if (1 < materials.Length)
            {
                CombineMaterialID = int.Parse(materials[0]);
                CombineMaterialCount = int.Parse(materials[1]);
            }
        }

        CombinePrice = data.GetInt("CombinePrice", 0);

        if(data.Get("Elemental") != null && 0 < data.GetString("Elemental").Length)
            elemental = Util.Parse<Elemental>(data.GetString("Elemental"));

        // BuffType keeps its earlier value, which is null after a first load, when the key is
        // absent.
        if (data.Get("BuffType") != null)
            BuffType = data.GetString("BuffType");
    }
}

/*
 * Holds one package row on top of InventoryEntity. After the base step it reads the type, reward
 * id, enchant, value and an important flag from JSON, and Init and Update both go through the same
 * reader.
 */
using UnityEngine;

public class PackageData : InventoryEntity
{
    public MessageTakeType Type { get; protected set; }
    public int RewardID { get; protected set; }
    public int Enchant { get; protected set; }
    public int Value { get; protected set; }
    public bool Important { get; protected set; }

    public PackageData(JSONObject data = null) : base(null)
    {
        if(data != null)
            Init(data);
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

    void setDatas(JSONObject data)
    {
        // Each field is assigned only when its key is present, so an Update that carries only some
        // keys leaves the other fields as they were.
        if (data.Get("Type") != null)
        {
            Type = (MessageTakeType)data.GetInt("Type");
        }
        if (data.Get("RewardID") != null)
        {
            RewardID = data.GetInt("RewardID");
        }
        if (data.Get("Enchant") != null)
        {
            Enchant = data.GetInt("Enchant");
        }
        if (data.Get("Value") != null)
        {
            Value = data.GetInt("Value");
        }
        if (data.Get("Important") != null)
        {
            // Any nonzero value, such as 2 or -1, counts as important, and only 0 gives false.
            Important = data.GetInt("Important") == 0 ? false : true;
        }
    }
}

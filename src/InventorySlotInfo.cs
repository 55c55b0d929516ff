/*
 * Stores the price, currency type and max flag for buying the next inventory slot, and Set fills
 * them from whichever JSON keys are present.
 */
using UnityEngine;

public class InventorySlotInfo : Nullable {
    public InventorySlotInfo()
    {

    }

    public int EnchantPrice
    {
        get; protected set;
    }
    public MessageTakeType EnchantType
    {
        get; protected set;
    }
    public bool isMax
    {
        get; protected set;
    }

    public void Set(JSONObject json)
    {
        if(null != json.Get("nextCost"))
        {
            EnchantPrice = json.GetInt("nextCost");
        }

        // When both keys arrive, cost is read second and overrides nextCost.
        if(null != json.Get("cost"))
        {
            EnchantPrice = json.GetInt("cost");
        }
        if(null != json.Get("isMax"))
        {
            isMax = json.GetBoolean("isMax");
        }
        if(null != json.Get("costType"))
        {
            this.EnchantType = Util.Parse<MessageTakeType>(json.GetString("costType"));
        }
    }
}

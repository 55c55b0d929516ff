/*
 * Holds one crafting recipe row on top of InventoryEntity. After the base step it splits
 * slash-separated material ids and counts into two int arrays. It also reads the success rate, the
 * price, and the take type, id and number.
 */
using UnityEngine;

public class RecipeData : InventoryEntity
{
    /// <summary>
    /// Matched to materialNumber by index. Each array is filled from its own key only when that key
    /// is present, and otherwise keeps its previous array or null.
    /// </summary>
    public int[] materialId;
    public int[] materialNumber;

    public float successRate { get; protected set; }
    public int price { get; protected set; }
    public MessageTakeType takeType { get; protected set; }
    public int takeId { get; protected set; }
    public int takeNumber { get; protected set; }

    public RecipeData(JSONObject data = null) : base(null)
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
        if (data.Get("materialId") != null)
        {
            // For example, "101/102/205" becomes {101, 102, 205}. Each token goes through
            // int.Parse, which throws on a token that is not an integer.
            string[] s = data.GetString("materialId").Split('/');
            if (0 < s.Length)
            {
                materialId = new int[s.Length];
                for (int i = 0; i < s.Length; i++)
                {
                    materialId[i] = int.Parse(s[i]);
                }
            }
        }
        if (data.Get("materialNumber") != null)
        {
            string[] s = data.GetString("materialNumber").Split('/');
            if (0 < s.Length)
            {
                materialNumber = new int[s.Length];
                for (int i = 0; i < s.Length; i++)
                {
                    materialNumber[i] = int.Parse(s[i]);
                }
            }
        }
        // These are read on every Init and Update whether or not the key is present, unlike the
        // two arrays above.
        successRate = data.GetFloat("successRate");
        price = data.GetInt("price");
        takeType = (MessageTakeType)data.GetInt("takeType");
        takeId = data.GetInt("takeId");
        takeNumber = data.GetInt("takeNumber");
    }
}

/*
 * Holds a dragon's collection record parsed from JSON and tells which enchant-level rewards can be
 * claimed. A reward level counts once the dragon's Enchant reaches it, as long as that level is
 * not listed in enchantSuccessRewards.
 */
using UnityEngine;
using System.Collections.Generic;

public class DragonCollect : Nullable
{
    public static int[] REWARD_ENCHANT_LEVELS = new int[] {4, 10};

    public DragonCollect(JSONObject json)
    {
        Update(json);
    }

    public int id
    { 
       get; protected set; 
    }

    public int Enchant
    { 
        get; protected set; 
    }

    public int DragonID 
    { 
        get; protected set; 
    }
    
    public List<int> enchantSuccessRewards = new List<int>();

    public void Update(JSONObject json)
    {
        if (null != json.Get("id"))
        {
            this.id = json.GetInt("id");
        }
        this.DragonID = json.GetInt("dragonId");
        this.Enchant = json.GetInt("reinforcement");
        if (null != json.Get("enchantSuccessRewards"))
        {
            // Without this key, the earlier list is kept, so a partial update does not clear
            // claimed rewards.
            this.enchantSuccessRewards = json.GetIntList("enchantSuccessRewards");
        }
    }

    public bool isCompleteReward(int enchant)
    {
        return enchantSuccessRewards.Contains(enchant);
    }

    public bool ValidReward()
    {
        // Example: Enchant 7 with nothing claimed returns true at level 4. With 4 claimed, level
        // 10 is above 7, so the result is false.
        for (int i = 0; i < REWARD_ENCHANT_LEVELS.Length; ++i)
        {
            if (REWARD_ENCHANT_LEVELS[i] <= Enchant && !isCompleteReward(REWARD_ENCHANT_LEVELS[i]))
            {
                return true;
            }
        }
        return false;
    }
}

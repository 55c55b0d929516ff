/*
 * Loads the stats and lists that dragon and monster rows share. Init and Update both call
 * setDatas, which rewrites the fields from the row. List columns go through splitList, and the
 * parts of Buff_ID are parsed to ints. GetModelPrefab and GetDefaultHitEffect are virtual and
 * return null and an empty string here.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared row of dragons and monsters: element, grade, Spine model and skin, base stats, skills.
/// List columns are slash-separated, e.g. "Skills": "fire_breath/tail_swing".
/// </summary>
public class UnitData : InventoryEntity
{
    public Elemental Elemental = Elemental.None;
    public int grade;
    public List<string> skills = new List<string>();
    public List<string> AttackMessage = new List<string>();
    /// <summary>
    /// Starts as an empty array rather than null, so code can loop over it before any row loads.
    /// </summary>
    public int[] Buff_ID = new int[0];

    public UnitData(JSONObject data = null) : base(null)
    {
        if (data != null)
            this.Init(data);
    }

    public string model { get; protected set; }
    public string skin { get; protected set; }
    public string hitEffect { get; protected set; }
    public EnchantType enchantType { get; protected set; }
    public int SoulMax { get; protected set; }
    public int MaxEnchant { get; protected set; }
    public int EggID { get; protected set; }
    public bool Collection { get; protected set; }
    public bool Immortality { get; protected set; }
    public float Fly { get; protected set; }
    public float HP { get; protected set; }
    public float Attack { get; protected set; }
    public float Defence { get; protected set; }
    public float Accuracy { get; protected set; }
    public float Evasion { get; protected set; }
    public float SkillActicationChance { get; protected set; }
    public float FixedDamage { get; protected set; }
    public float AttackSpeed { get; protected set; }

    public virtual GameObject GetModelPrefab(int enchant = 0)
    {
        return null;
    }

    public virtual string GetDefaultHitEffect()
    {
        return string.Empty;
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
        // A blank Elemental column keeps the current value, so an Update keeps the earlier
        // element, or None. By contrast, a blank EnchantType below resets to None.
        if (!string.IsNullOrEmpty(data.GetString("Elemental")))
            Elemental = Util.Parse<Elemental>(data.GetString("Elemental"));
        enchantType = string.IsNullOrEmpty(data.GetString("EnchantType")) ? EnchantType.None : Util.Parse<EnchantType>(data.GetString("EnchantType"));
        grade = data.GetInt("Grade");
        model = data.GetString("Model");
        skin = data.GetString("Skin");
        hitEffect = data.GetString("HitEffect");
        SoulMax = data.GetInt("SoulMax");
        MaxEnchant = data.GetInt("MaxEnchant");
        EggID = data.GetInt("EggID");
        // A flag is set only by the value 1.
        Collection = 1 == data.GetInt("Collection");
        Immortality = 1 == data.GetInt("Immortality");
        Fly = data.GetFloat("Fly");
        HP = data.GetFloat("HP");
        Attack = data.GetFloat("Attack");
        Defence = data.GetFloat("Defence");
        Accuracy = data.GetFloat("Accuracy");
        Evasion = data.GetFloat("Evasion");
        SkillActicationChance = data.GetFloat("SkillActicationChance");
        FixedDamage = data.GetFloat("FixedDamage");
        AttackSpeed = data.GetFloat("AttackSpeed");

        // New lists replace the old ones, so a list taken earlier keeps its old contents.
        skills = splitList(data.GetString("Skills"));
        AttackMessage = splitList(data.GetString("AttackMessage"));

        // For example, "3/7" gives Buff_ID {3, 7}, and a blank column gives an empty array.
        List<string> buffIds = splitList(data.GetString("Buff_ID"));
        Buff_ID = new int[buffIds.Count];
        for (int i = 0; i < buffIds.Count; i++)
            Buff_ID[i] = int.Parse(buffIds[i]);
    }

    /// <summary>
    /// Splits on '/' and drops empty parts, so "a//b/" gives [a, b]. Null or empty input gives an
    /// empty list, never null.
    /// </summary>
    private static List<string> splitList(string value)
    {
        List<string> list = new List<string>();
        if (!string.IsNullOrEmpty(value))
        {
            string[] s = value.Split('/');
            for (int i = 0; i < s.Length; i++)
                if (0 < s[i].Length)
                    list.Add(s[i]);
        }
        return list;
    }
}

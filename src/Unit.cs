/*
 * Builds a unit's combat stats from its table data, per-instance values sent by the server,
 * upgrade-level table values and the bonuses of equipped spirits, and recomputes them on every
 * read instead of caching totals. State arrives through the constructors: table data passed
 * directly, a saved dictionary, or a server JSON object handed to Update. Enchanting, healing,
 * death and revival change the unit. Enchanting, revival and dragon death each have a server path,
 * where the change and its event wait for the response, and an offline path that applies them
 * locally. A dead unit with a known revive time gets a System.Timers timer, whose callback passes
 * the revival back to the main thread through a shared queue.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Timers;

/// <summary>
/// Most stats follow one pattern: an Inherent value and a Spirit value summed over EquipSpirit. The
/// Inherent value is the table base plus the instance offset, or the offset alone when EmbedStat is
/// set. The public total adds the two wherever its getter does so.
/// </summary>
public class Unit : InventoryObject
{
    //=============== Member variable for instance.============//
    public LifeStatus lifeStatus;
    /// <summary>
    /// When true, the Inherent getters skip the UnitData base values and return only the m_ fields,
    /// so those fields must then hold the whole base stat.
    /// </summary>
    public bool EmbedStat;
    /// <summary>
    /// -1 marks current HP as not yet set. ResetInstance fills it with HP only while it still holds
    /// -1, so later Update calls keep the damage already taken.
    /// </summary>
    private float m_currenthp = -1;
    //현재 hp
    public float CurrentHP
    {
        get { return m_currenthp; }
        // Clamps to the range 0 to HP, so healing stops at HP and damage stops at 0; with HP 200,
        // setting 260 stores 200.
        set { m_currenthp = Mathf.Clamp(value, 0f, HP); }
    }
    private float m_hp;
    public float HP
    {
        get { return InherentHP + SpiritHP(); }
    }
    public float InherentHP
    {
        get
        {
            // For a DragonData at enchant 3 or lower the UnitData getter returns the egg entry, so
            // the base comes from that row.
            if (UnitData && !EmbedStat)
                return UnitData.HP + m_hp;

            return m_hp;
        }
    }
    public float SpiritHP(float Inherent = 0)
    {
        // EquipSpirit is read first, and when IsFinishedLoading is true its getter rebuilds the
        // map and clears isRefreshSpirit. The second test therefore returns 0 only while loading
        // is unfinished and a refresh is pending.
        if(0 < EquipSpirit.Count && !isRefreshSpirit)
        {
            // add collects flat bonuses and rate collects percentage bonuses across every equipped
            // spirit.
            float rate = 0f, add = 0f, statAdd, statRate;
            foreach (KeyValuePair<int, Spirit> temp in EquipSpirit)
            {
                temp.Value.GetStatValue(DragonStatus.HP, out statAdd, out statRate);
                add += statAdd;
                rate += statRate;
            }

            // A positive Inherent argument is used as the base in place of InherentHP; zero or
            // less falls back to InherentHP.
            if(0 < Inherent)
            {
                return((add + Inherent) * (rate / 100)) + add;
            }
            // The percentage applies to base plus flat bonus, then the flat bonus is added once
            // more: add 20, rate 10 and InherentHP 200 give 220 × 0.1 + 20 = 42, so HP reads 242.
            return ((add + InherentHP) * (rate / 100)) + add;
        }
        return 0;
    }

    //공격력
    private float m_attack;
    public float Attack
    {
        get { return InherentAttack + SpiritAttack(); }
    }
    public float InherentAttack
    {
        get
        {
            if (UnitData && !EmbedStat)
                return UnitData.Attack + m_attack;

            return m_attack;
        }
    }
    /// <summary>
    /// Same shape as SpiritHP, but the extra rate argument multiplies the flat bonus, and only when
    /// a positive Inherent base is passed; the default path ignores rate.
    /// </summary>
    public float SpiritAttack(float Inherent = 0, float rate = 1)
    {
        if (0 < EquipSpirit.Count && !isRefreshSpirit)
        {
            float statRate = 0f, add = 0f, statAdd, statDex;
            foreach (KeyValuePair<int, Spirit> temp in EquipSpirit)
            {
                temp.Value.GetStatValue(DragonStatus.Attack, out statAdd, out statDex);
                add += statAdd;
                statRate += statDex;
            }
            if (0 < Inherent)
            {
                // With add 10, rate 2, Inherent 100 and statRate 5 the result is (20 + 100) × 0.05
                // + 20 = 26.
                return ((add * rate + Inherent) * (statRate / 100)) + (add * rate);
            }
            return ((add + InherentAttack) * (statRate / 100)) + add;
        }
        return 0;
    }

    //방어력
    private float m_defence;
    public float Defence
    {
        get { return InherentDefence + SpiritDefence(); }
    }
    public float InherentDefence
    {
        get
        {
            if (UnitData && !EmbedStat)
                return UnitData.Defence + m_defence;

            return m_defence;
        }
    }

    /// <summary>
    /// Mirrors SpiritAttack for defence, including the rate multiplier that applies only with a
    /// positive Inherent base.
    /// </summary>
    public float SpiritDefence(float Inherent = 0, float rate = 1)
    {
        if (0 < EquipSpirit.Count && !isRefreshSpirit)
        {
            float statRate = 0f, add = 0f, statAdd, statDex;
            foreach (KeyValuePair<int, Spirit> temp in EquipSpirit)
            {
                temp.Value.GetStatValue(DragonStatus.Defence, out statAdd, out statDex);
                add += statAdd;
                statRate += statDex;
            }
            if (0 < Inherent)
            {
                return ((add * rate + Inherent) * (statRate / 100)) + (add * rate);
            }
            return ((add + InherentDefence) * (statRate / 100)) + add;
        }
        return 0;
    }

    //명중률
    private float m_accuracy;
    public float Accuracy
    {
        get { return InherentAccuracy + SpiritAccuracy; }
    }
    public float InherentAccuracy
    {
        get
        {
            if (UnitData && !EmbedStat)
            {
                float value = 0;
                // Data of the Jimon enchant type adds the Zimon table value for AccuracyLevel; if
                // the table has no row for that level the extra is 0.
                if (UnitData.enchantType == EnchantType.Jimon)
                {
                    ZimonUpgradeData zimonData = ZimonUpgradeTable.GetDataWithLevel(AccuracyLevel);
                    if (zimonData)
                        value = zimonData.Value;
                }
                return UnitData.Accuracy + m_accuracy + value;
            }

            return m_accuracy;
        }
    }
    /// <summary>
    /// Unlike HP, Attack and Defence, only the percentage part is returned: add 5, InherentAccuracy
    /// 10 and statRate 20 give 15 × 0.2 = 3, so the flat bonus counts only through the percentage.
    /// </summary>
    public float SpiritAccuracy
    {
        get
        {
            if (0 < EquipSpirit.Count && !isRefreshSpirit)
            {
                float statRate = 0f, add = 0f, statAdd, statDex;
                foreach (KeyValuePair<int, Spirit> temp in EquipSpirit)
                {
                    temp.Value.GetStatValue(DragonStatus.Accuracy, out statAdd, out statDex);
                    add += statAdd;
                    statRate += statDex;
                }
                return ((add + InherentAccuracy) * (statRate / 100));
            }
            return 0;
        }
    }

    //회피율
    private float m_evasion;
    public float Evasion
    {
        get { return InherentEvasion + SpiritEvasion; }
    }
    public float InherentEvasion
    {
        get
        {
            if (UnitData && !EmbedStat)
            {
                float value = 0;
                if (UnitData.enchantType == EnchantType.Jimon)
                {
                    // Same construction as InherentAccuracy, with EvasionLevel choosing the Zimon
                    // table row.
                    ZimonUpgradeData zimonData = ZimonUpgradeTable.GetDataWithLevel(EvasionLevel);
                    if (zimonData)
                        value = zimonData.Value;
                }
                return UnitData.Evasion + m_evasion + value;
            }

            return m_evasion;
        }
    }
    /// <summary>
    /// Uses the percentage-only formula of SpiritAccuracy.
    /// </summary>
    public float SpiritEvasion
    {
        get
        {
            if (0 < EquipSpirit.Count && !isRefreshSpirit)
            {
                float statRate = 0f, add = 0f, statAdd, statDex;
                foreach (KeyValuePair<int, Spirit> temp in EquipSpirit)
                {
                    temp.Value.GetStatValue(DragonStatus.Evasion, out statAdd, out statDex);
                    add += statAdd;
                    statRate += statDex;
                }
                return ((add + InherentEvasion) * (statRate / 100));
            }
            return 0;
        }
    }

    /// <summary>
    /// Read straight from UnitData, ignoring EmbedStat; 0 when there is no data.
    /// </summary>
    public float Fly
    {
        get
        {
            if (UnitData)
                return UnitData.Fly;
            return 0;
        }
    }

    //스킬 발동 확률
    private float m_skillActicationChance;
    public float SkillActicationChance
    {
        get { return InherentSkillActicationChance + SpiritSkillActicationChance; }
    }
    public float InherentSkillActicationChance
    {
        get
        {
            if (UnitData && !EmbedStat)
            {
                float value = 0;
                if (UnitData.enchantType == EnchantType.Jimon)
                {
                    // SkillActicationChanceLevel selects the Zimon row here, as AccuracyLevel does
                    // for accuracy.
                    ZimonUpgradeData zimonData = ZimonUpgradeTable.GetDataWithLevel(SkillActicationChanceLevel);
                    if (zimonData)
                        value = zimonData.Value;
                }
                return UnitData.SkillActicationChance + m_skillActicationChance + value;
            }

            return m_skillActicationChance;
        }
    }
    public float SpiritSkillActicationChance
    {
        get
        {
            if (0 < EquipSpirit.Count && !isRefreshSpirit)
            {
                float statRate = 0f, add = 0f, statAdd, statDex;
                foreach (KeyValuePair<int, Spirit> temp in EquipSpirit)
                {
                    temp.Value.GetStatValue(DragonStatus.SkillActicationChance, out statAdd, out statDex);
                    add += statAdd;
                    statRate += statDex;
                }
                return ((add + InherentSkillActicationChance) * (statRate / 100));
            }
            return 0;
        }
    }

    //고정 대미지
    private float m_fixedDamage;
    public float FixedDamage
    {
        get { return InherentFixedDamage + SpiritFixedDamage; }
    }
    public float InherentFixedDamage
    {
        get
        {
            if (UnitData && !EmbedStat)
            {
                float value = 0;
                if (UnitData.enchantType == EnchantType.Jimon)
                {
                    // FixedDamageLevel selects the Zimon row for this stat.
                    ZimonUpgradeData zimonData = ZimonUpgradeTable.GetDataWithLevel(FixedDamageLevel);
                    if (zimonData)
                        value = zimonData.Value;
                }
                return UnitData.FixedDamage + m_fixedDamage + value;
            }

            return m_fixedDamage;
        }
    }
    public float SpiritFixedDamage
    {
        get
        {
            if (0 < EquipSpirit.Count && !isRefreshSpirit)
            {
                float statRate = 0f, add = 0f, statAdd, statDex;
                foreach (KeyValuePair<int, Spirit> temp in EquipSpirit)
                {
                    temp.Value.GetStatValue(DragonStatus.FixedDamage, out statAdd, out statDex);
                    add += statAdd;
                    statRate += statDex;
                }
                return ((add + InherentFixedDamage) * (statRate / 100));
            }
            return 0;
        }
    }

    //공격 속도
    private float m_attackSpeed;
    public float AttackSpeed
    {
        // The total is the inherent value alone; SpiritAttackSpeed is not added here, and
        // GetSpiritStat returns it separately.
        get { return InherentAttackSpeed; }
    }
    public float InherentAttackSpeed
    {
        get
        {
            if (UnitData && !EmbedStat)
            {
                float value = 0;
                if (UnitData.enchantType == EnchantType.Jimon)
                {
                    ZimonUpgradeData zimonData = ZimonUpgradeTable.GetDataWithLevel(AttackSpeedLevel);
                    if (zimonData)
                        value = zimonData.Value;
                }
                return UnitData.AttackSpeed + m_attackSpeed + value;
            }

            return m_attackSpeed;
        }
    }
    public float SpiritAttackSpeed
    {
        get
        {
            if (0 < EquipSpirit.Count && !isRefreshSpirit)
            {
                float statRate = 0f, add = 0f, statAdd, statDex;
                foreach (KeyValuePair<int, Spirit> temp in EquipSpirit)
                {
                    temp.Value.GetStatValue(DragonStatus.AttackSpeed, out statAdd, out statDex);
                    add += statAdd;
                    statRate += statDex;
                }
                return ((add + InherentAttackSpeed) * (statRate / 100));
            }
            return 0;
        }
    }

    //크리율
    public float Critical
    {
        // Like AttackSpeed, the total leaves out the spirit bonus.
        get { return InherentCritical; }
    }
    public float InherentCritical
    {
        get
        {
            // Nonzero only for Jimon-type data that is not embedded and has a table row for
            // CriticalLevel; there is no base or instance part.
            if (UnitData && !EmbedStat && UnitData.enchantType == EnchantType.Jimon)
            {
                ZimonUpgradeData zimonData = ZimonUpgradeTable.GetDataWithLevel(CriticalLevel);
                if (zimonData)
                    return zimonData.Value;
            }

            return 0;
        }
    }
    public float SpiritCritical
    {
        get
        {
            if (0 < EquipSpirit.Count && !isRefreshSpirit)
            {
                float statRate = 0f, add = 0f, statAdd, statDex;
                foreach (KeyValuePair<int, Spirit> temp in EquipSpirit)
                {
                    temp.Value.GetStatValue(DragonStatus.Critical, out statAdd, out statDex);
                    add += statAdd;
                    statRate += statDex;
                }
                return ((add + InherentCritical) * (statRate / 100));
            }
            return 0;
        }
    }

    //스킬 대미지
    public float SkillDamage
    {
        get { return InherentSkillDamage + SpiritSkillDamage; }
    }
    public float InherentSkillDamage
    {
        // Always 0, so SpiritSkillDamage reduces to add × statRate / 100; add 10 with statRate 50
        // gives 5.
        get { return 0; }
    }
    public float SpiritSkillDamage
    {
        get
        {
            if (0 < EquipSpirit.Count && !isRefreshSpirit)
            {
                float statRate = 0f, add = 0f, statAdd, statDex;
                foreach (KeyValuePair<int, Spirit> temp in EquipSpirit)
                {
                    temp.Value.GetStatValue(DragonStatus.SkillDamage, out statAdd, out statDex);
                    add += statAdd;
                    statRate += statDex;
                }
                return ((add + InherentSkillDamage) * (statRate / 100));
            }
            return 0;
        }
    }

    //크리티컬 대미지
    public float CriDamage
    {
        get { return InherentCriDamage + SpiritCriDamage; }
    }
    public float InherentCriDamage
    {
        // Always 0, so SpiritCriDamage is the flat bonus scaled by the summed percentage.
        get { return 0; }
    }
    public float SpiritCriDamage
    {
        get
        {
            if (0 < EquipSpirit.Count && !isRefreshSpirit)
            {
                float statRate = 0f, add = 0f, statAdd, statDex;
                foreach (KeyValuePair<int, Spirit> temp in EquipSpirit)
                {
                    temp.Value.GetStatValue(DragonStatus.CriDamage, out statAdd, out statDex);
                    add += statAdd;
                    statRate += statDex;
                }
                return ((add + InherentCriDamage) * (statRate / 100));
            }
            return 0;
        }
    }

    //자몬 명중률 레벨
    public int AccuracyLevel { get; protected set; }
    //자몬 회피율 레벨
    public int EvasionLevel { get; protected set; }
    //자몬 발동 확률 레벨
    public int SkillActicationChanceLevel { get; protected set; }
    //자몬 고정 대미지 레벨
    public int FixedDamageLevel { get; protected set; }
    //자몬 공격 속도 레벨
    public int AttackSpeedLevel { get; protected set; }

    /// <summary>
    /// Filled from the criticalLevel JSON field or copied, and read by InherentCritical.
    /// </summary>
    public int CriticalLevel { get; protected set; }

    public Elemental Elemental
    {
        get
        {
            if (UnitData)
                return UnitData.Elemental;

            return Elemental.None;
        }
    }

    /// <summary>
    /// Reset to 0 by ResetInstance on construction and on every Update.
    /// </summary>
    public int Fatigue { get; set; }

    public event System.Action OnChangeSpirit;

    /// <summary>
    /// Refreshes the player UI's power display before notifying subscribers, and skips the UI step
    /// when no PlayerUI exists.
    /// </summary>
    public void ExcuteOnChangeSpirit()
    {
        if(UI_Singleton<GameLayer>.Instance.PlayerUI)
            UI_Singleton<GameLayer>.Instance.PlayerUI.UpdatePower();

        if (OnChangeSpirit != null)
            OnChangeSpirit();
    }

    public enum LifeStatus { alive, dead, None };
    /// <summary>
    /// Enchant ceiling for the offline path of onEnchant.
    /// </summary>
    public static int MAX_ENCHANT = 20;

    /// <summary>
    /// Seconds from death to automatic revival in the offline death path.
    /// </summary>
    public static int REVIVAL_SEC = 28800;
    /// <summary>
    /// Static, so it gates the EquipSpirit rebuild for every Unit at once; while it is false,
    /// EquipSpirit returns whatever map it last held.
    /// </summary>
    public static bool IsFinishedLoading = true;

    /// <summary>
    /// Resolved Spirit objects keyed by slot, rebuilt lazily from EquippedSoulIDs by EquipSpirit.
    /// </summary>
    private Dictionary<int, Spirit> m_equipSpirit = new Dictionary<int, Spirit>();
    /// <summary>
    /// Slot key to owned spirit id; -1 marks a spirit that Update built directly from its JSON
    /// instead of looking it up.
    /// </summary>
    public Dictionary<int, int> EquippedSoulIDs = new Dictionary<int, int>();

    /// <summary>
    /// DateTime.MinValue means no revive time is known, and startRevivalTimer does nothing in that
    /// case.
    /// </summary>
    private DateTime m_reviveTime = DateTime.MinValue;
    private Timer m_reviveTimer = null;

    public Unit(UnitData data, int key, int enchant = 0)
    {
        this.type = Type.Dragon;

        m_data = data;
        this.enchant = enchant;
        _key = key;

        // Runs last so current HP is taken from the finished stats, including the table data just
        // assigned.
        ResetInstance();
    }

    /// <summary>
    /// Copies the per-instance stat offsets and the six upgrade levels. Data, key, enchant, life
    /// status and current HP keep their defaults, so current HP stays at -1.
    /// </summary>
    public Unit(Unit unit)
    {
        m_attack = unit.m_attack;
        m_defence = unit.m_defence;
        m_hp = unit.m_hp;
        m_fixedDamage = unit.m_fixedDamage;
        m_accuracy = unit.m_accuracy;
        m_evasion = unit.m_evasion;
        m_skillActicationChance = unit.m_skillActicationChance;
        m_attackSpeed = unit.m_attackSpeed;
        AccuracyLevel = unit.AccuracyLevel;
        EvasionLevel = unit.EvasionLevel;
        FixedDamageLevel = unit.FixedDamageLevel;
        AttackSpeedLevel = unit.AttackSpeedLevel;
        SkillActicationChanceLevel = unit.SkillActicationChanceLevel;
        CriticalLevel = unit.CriticalLevel;
    }

    /// <summary>
    /// Reads the keys written by getSaveData. Key and ID are required, while Enchant and
    /// dragonStatus are optional. The numbers must be boxed as long, since unboxing another numeric
    /// type to long throws InvalidCastException.
    /// </summary>
    public Unit(Dictionary<string, object> dict)
    {
        this.type = Type.Dragon;

        _key = (int)((long)dict["Key"]);
        m_data = DragonTable.GetData((int)((long)dict["ID"]));
        if(dict.ContainsKey("Enchant"))
        {
            this.enchant = (int)((long)dict["Enchant"]);
        }

        if (dict.ContainsKey("dragonStatus"))
            lifeStatus = Util.Parse<LifeStatus>((string)dict["dragonStatus"]);

        ResetInstance();
    }

    public Unit(JSONObject json)
    {
        // Everything, including ResetInstance, happens in Update.
        Update(json);
    }

    public float GetStat(DragonStatus stat)
    {
        // Critical, SkillDamage, CriDamage and any other stat without a case fall to the default
        // and give 0.
        switch (stat)
        {
            case DragonStatus.HP:
                return HP;
            case DragonStatus.Attack:
                return Attack;
            case DragonStatus.Defence:
                return Defence;
            case DragonStatus.FixedDamage:
                return FixedDamage;
            case DragonStatus.Accuracy:
                return Accuracy;
            case DragonStatus.Evasion:
                return Evasion;
            case DragonStatus.SkillActicationChance:
                return SkillActicationChance;
            case DragonStatus.AttackSpeed:
                return AttackSpeed;
            default:
                return 0;
        }
    }

    public float GetSpiritStat(DragonStatus stat)
    {
        // Returns only the spirit share of each stat, using each helper's default base; stats
        // without a case give 0.
        switch (stat)
        {
            case DragonStatus.HP:
                return SpiritHP();
            case DragonStatus.Attack:
                return SpiritAttack();
            case DragonStatus.Defence:
                return SpiritDefence();
            case DragonStatus.FixedDamage:
                return SpiritFixedDamage;
            case DragonStatus.Accuracy:
                return SpiritAccuracy;
            case DragonStatus.Evasion:
                return SpiritEvasion;
            case DragonStatus.SkillActicationChance:
                return SpiritSkillActicationChance;
            case DragonStatus.AttackSpeed:
                return SpiritAttackSpeed;
            default:
                return 0;
        }
    }

    public float Power
    {
        get
        {
            // Attack and defence weigh four times as much as HP: HP 242, Attack 30 and Defence 20
            // give 242 + 120 + 80 = 442.
            return (HP * 1) + (Attack * 4) + (Defence * 4);
        }
    }

    public string IconFileName
    {
        get
        {
            if (UnitData)
                return UnitData.GetIconName(enchant);

            return string.Empty;
        }
    }

    public string model
    {
        get
        {
            if (UnitData)
                return UnitData.GetModelName(enchant);

            return "default";
        }
    }

    public string skillId
    {
        get
        {
            // Dragons expose their first skill only from enchant 4, the point where UnitData stops
            // returning egg data; other units expose it whenever the list is non-empty.
            if (UnitData is DragonData)
            {
                if (Data != null && UnitData.skills != null && UnitData.skills.Count > 0 && enchant >= 4)
                    return UnitData.skills[0];

                return string.Empty;
            }
            else if(UnitData.skills != null && UnitData.skills.Count > 0)
                return UnitData.skills[0];

            return string.Empty;
        }
    }

    public Lorneren.BattleUnitAnimationType skillAnimatioin
    {
        get
        {
            if (UnitData is DragonData)
            {
                // 20 matches the initial MAX_ENCHANT value, so a fully enchanted dragon uses the
                // second skill animation.
                if (enchant >= 20)
                    return Lorneren.BattleUnitAnimationType.skill_2;
                else
                    return Lorneren.BattleUnitAnimationType.skill_1;
            }
            return Lorneren.BattleUnitAnimationType.skill_1;
        }
    }

    public EKSkillData skill
    {
        get
        {
            // Returns null when skillId is empty, so callers must handle a unit without a skill.
            if (skillId != string.Empty)
                return EKSkillTable.GetSkillData(skillId);

            return null;
        }
    }

    public event System.Action<bool> OnSetChangeLock;
    public bool ChangeLock { get; private set; }

    public void SetChangeLock(bool isLock)
    {
        // The flag is stored before subscribers run, so a handler reading ChangeLock sees the new
        // value.
        ChangeLock = isLock;

        if (OnSetChangeLock != null)
            OnSetChangeLock(isLock);
    }

    public string skin
    {
        get
        {
            if (UnitData)
                return UnitData.GetSkinName(enchant);

            return "default";
        }
    }

    public int goldReviveCount { get; protected set; }

    public event System.Action OnDeath;

    public DateTime ReviveTime { get { return m_reviveTime; } }

    public int CapturedStageID { get; protected set; }
    public DateTime CapturedTime { get; protected set; }


    public bool Immortality
    {
        get { return this.UnitData.Immortality; }
    }

    /// <summary>
    /// Rebuilds from EquippedSoulIDs when a refresh is flagged or the two maps differ in size,
    /// resolving each id through DDUser. Ids that cannot be resolved are skipped, which leaves the
    /// counts unequal, so the next read rebuilds again.
    /// </summary>
    public Dictionary<int, Spirit> EquipSpirit
    {
        get
        {
            if (IsFinishedLoading)
            {
                if (isRefreshSpirit || EquippedSoulIDs.Count != m_equipSpirit.Count)
                {
                    isRefreshSpirit = false;
                    m_equipSpirit.Clear();

                    foreach (KeyValuePair<int, int> spiritID in EquippedSoulIDs)
                    {
                        InventoryData inventroyData = DDUser.Instance.GetSpirit(spiritID.Value);
                        if (inventroyData)
                        {
                            m_equipSpirit.Add(spiritID.Key, inventroyData.Spirit);
                        }
                    }
                }
            }
            return m_equipSpirit;
        }
    }

    public GameObject GetModelPrefab()
    {
        if (UnitData)
        {
            return UnitData.GetModelPrefab(this.enchant);
        }
        return null;
    }

    private UnitData m_unitData = null;
    private UnitData m_eggData = null;

    private bool isRefreshSpirit = false;
    /// <summary>
    /// Caches m_data cast to UnitData on first read. For DragonData at enchant 3 or lower it
    /// returns the egg entry found by EggID, also cached; at enchant 4 and above it returns the
    /// dragon's own data. At enchant 2, for example, stats, icon, model and skin all come from the
    /// egg row.
    /// </summary>
    public UnitData UnitData
    {
        get
        {
            if (m_unitData == null)
            {
                m_unitData = m_data as UnitData;
            }
            if (m_data is DragonData)
            {
                if (3 < enchant)
                    return m_unitData;

                if (!m_eggData)
                {
                    m_eggData = DragonTable.GetData(m_unitData.EggID);
                }
                return m_eggData;
            }

            return m_unitData;
        }
    }

    public event System.Action OnEnchant;
    public int enchant { get; protected set; }

    public event System.Action OnRevival;
    public event System.Action<ItemData> OnHealing;

    private object lockObject = new object();

    /// <summary>
    /// Overwrites the unit from a server object. Fields guarded by Get checks keep their previous
    /// values when absent, while the others are read unconditionally.
    /// </summary>
    public void Update(JSONObject json)
    {
        this.type = Type.Dragon;

        _key = json.GetInt("hasDragonId");

        this.enchant = json.GetInt("reinforcement");

        // HP, attack and defence are read as integers, the remaining stats as floats.
        m_hp = json.GetInt("hp");
        m_attack = (float)json.GetInt("attack");
        m_defence = json.GetInt("defence");
        m_accuracy = json.GetFloat("accuracy");
        m_evasion = json.GetFloat("evasion");
        m_skillActicationChance = json.GetFloat("skillActicationChance");
        m_fixedDamage = json.GetFloat("fixedDamage");
        m_attackSpeed = json.GetFloat("attackSpeed");
        if (json.Get("accuracyLevel") != null)
            AccuracyLevel = json.GetInt("accuracyLevel");
        if (json.Get("evasionLevel") != null)
            EvasionLevel = json.GetInt("evasionLevel");
        if (json.Get("skillActicationChanceLevel") != null)
            SkillActicationChanceLevel = json.GetInt("skillActicationChanceLevel");
        if (json.Get("fixedDamageLevel") != null)
            FixedDamageLevel = json.GetInt("fixedDamageLevel");
        if (json.Get("attackSpeedLevel") != null)
            AttackSpeedLevel = json.GetInt("attackSpeedLevel");
        if (json.Get("criticalLevel") != null)
            CriticalLevel = json.GetInt("criticalLevel");

        goldReviveCount = json.GetInt("goldReviveCount");

        if (json.Get("new") != null)
            _isNewItem = json.GetBoolean("new");

        if (json.Get("dragonStatus") != null)
            lifeStatus = Util.Parse<LifeStatus>(json.GetString("dragonStatus"));

        // Stops any running timer first, so the dead-state check below can start a new countdown
        // without a second Elapsed subscription.
        StopRevivalTimer();

        if (json.Get("equippedSouls") != null)
        {
            EquippedSoulIDs.Clear();
            m_equipSpirit.Clear();

            List<JSONObject> equippedSpirits = json.GetJSONList("equippedSouls");
            if (0 < equippedSpirits.Count)
            {
                // If the first entry has orderNumber, isRefreshSpirit is set so the next
                // EquipSpirit read resolves the ids through DDUser.
                if (equippedSpirits[0].Get("orderNumber") != null)
                {
                    isRefreshSpirit = true;
                }
            }

            for (int i = 0; i < equippedSpirits.Count; i++)
            {
                // Entries with reinforcement become Spirit objects at once, keyed by list index,
                // with -1 stored as their id so the two maps keep equal counts.
                if (equippedSpirits[i].Get("reinforcement") != null)
                {
                    m_equipSpirit.Add(i, new Spirit(equippedSpirits[i].GetInt("id"),
                                                        equippedSpirits[i].GetInt("reinforcement"),
                                                        equippedSpirits[i].GetString("stats")));
                    EquippedSoulIDs.Add(i, -1);
                }
                else
                {
                    // Other entries record only the slot number and owned spirit id; a repeated
                    // orderNumber makes Dictionary.Add throw.
                    EquippedSoulIDs.Add(equippedSpirits[i].GetInt("orderNumber"), equippedSpirits[i].GetInt("hasSoulId"));
                }
            }
        }

        int id = json.GetInt("dragonId");

        // m_data is set after the spirit handling and before ResetInstance, which reads HP through
        // UnitData.
        m_data = DragonTable.GetData(id);

        // -1 means no captured stage.
        CapturedStageID = json.Get("capturedStageId") != null ? json.GetInt("capturedStageId") : -1;
        if (json.Get("capturedTime") != null)
            CapturedTime = DateTime.Parse(json.GetString("capturedTime"));
        if (json.Get("reviveTime") != null)
            m_reviveTime = DateTime.Parse(json.GetString("reviveTime"));
        // A dead unit with a parsed reviveTime gets its countdown started; without one,
        // startRevivalTimer returns without creating a timer.
        if (LifeStatus.dead == lifeStatus)
            startRevivalTimer();

        ResetInstance();
    }

    private void ResetInstance()
    {
        // Fills current HP only while it still holds -1, then clears Fatigue.
        if (m_currenthp == -1)
            m_currenthp = HP;

        Fatigue = 0;
    }

    public Dictionary<string, object> getSaveData()
    {
        Dictionary<string, object> ret = new Dictionary<string, object>();

        // Writes the four keys the dictionary constructor reads back.
        ret.Add("Key", Key);
        ret.Add("ID", m_data.id);
        ret.Add("Enchant", enchant);
        ret.Add("dragonStatus", lifeStatus.ToString());

        return ret;
    }

    public void onEnchant(System.Action<JSONObject> callback)
    {
        // Online, OnEnchant fires only when the response reports success 1, while the callback
        // receives every response; enchant and stats are not changed in this method.
        if (Config.isServer)
        {
            DDUser.Instance.SynchronizationPost(Config.URL_DRAGON_ENCHANT
            , new Dictionary<string, object>() { { "hasDragonId", Key } }
            , (DDWWW.HttpStatus httpStatus, JSONObject data) =>
            {
                if (data.GetInt("success") == 1)
                {
                    if (OnEnchant != null)
                        OnEnchant();
                }

                if (callback != null)
                    callback(data);
            }
            , true);
        }
        else
        {
            // Offline, enchanting stops at MAX_ENCHANT and the callback is not invoked.
            if (MAX_ENCHANT > enchant)
            {
                enchant++;
                m_hp += 10;
                m_attack++;
                m_defence++;

                // Random.Range with int arguments excludes the upper bound, so it returns 0 to 4.
                // Values 0 to 3 each raise one stat, and 4, one time in five, raises none of them.
                int randomRate = UnityEngine.Random.Range(0, 5);
                if(randomRate == 0)
                {
                    m_accuracy++;
                }
                else if (randomRate == 1)
                {
                    m_evasion++;
                }
                else if (randomRate == 2)
                {
                    m_skillActicationChance++;
                }
                else if (randomRate == 3)
                {
                    m_fixedDamage++;
                }

                if (OnEnchant != null)
                    OnEnchant();
            }
        }
    }

    public void onHealing(ItemData itemdata)
    {
        // Only HP potions heal. Other item types are ignored and raise no event.
        if (ItemType.HpPotion == itemdata.itemType)
        {
            // The setter clamps, so HP 200, current 150 and a potion worth 80 leave 200.
            CurrentHP += itemdata.Value;

            if (OnHealing != null)
                OnHealing(itemdata);
        }
    }

    public void onRevival(ReviveType revivalType, System.Action<bool> finishedCallback)
    {
        // Online, full HP and alive status are restored only on success, and the callback gets the
        // success flag. The disposition check and save run whatever the result.
        if (Config.isServer)
        {
            DDUser.Instance.SynchronizationPost(Config.URL_DRAGON_REVIVE
            , new Dictionary<string, object>() { { "hasDragonId", Key }, { "reviveType", (int)revivalType } }
            , (DDWWW.HttpStatus httpStatus, JSONObject data) =>
            {
                if (data.GetInt("success") == 1)
                {
                    m_currenthp = HP;
                    lifeStatus = LifeStatus.alive;

                    if (OnRevival != null)
                        OnRevival();
                }

                if (finishedCallback != null)
                    finishedCallback(1 == data.GetInt("success"));

                DDUser.Instance.CheckDispositionDragon();
                DDUser.Instance.SaveLocalDispositionDragonData();
            }
            , true);
        }
        else
        {
            // Offline the revival is immediate, and finishedCallback is not called.
            m_currenthp = HP;
            lifeStatus = LifeStatus.alive;
            if (OnRevival != null)
                OnRevival();
        }
        // Logs when the call is made, before any server response.
        Debug.Log("onRevival");
    }

    public void onDeath()
    {
        // Acting only on alive units makes repeat calls do nothing, so OnDeath fires once per
        // death.
        if (LifeStatus.alive == lifeStatus)
        {
            // Status changes before the request is sent, so the unit counts as dead while the
            // server call is pending.
            lifeStatus = LifeStatus.dead;
            if (UnitData is DragonData)
            {
                if (Config.isServer)
                {
                    DDUser.Instance.SynchronizationPost(Config.URL_DRAGON_DEATH
                    , new Dictionary<string, object>() { { "hasDragonId", Key } }
                    , (DDWWW.HttpStatus httpStatus, JSONObject data) =>
                    {
                        // Raised in the response handler whatever the response says.
                        if (OnDeath != null)
                            OnDeath();

                        DDUser.Instance.CheckDispositionDragon();
                        DDUser.Instance.SaveLocalDispositionDragonData();
                    }
                    , true);
                }
                else
                {
                    // Offline, the moment REVIVAL_SEC after death is stored as m_reviveTime, which
                    // startRevivalTimer counts down to.
                    m_reviveTime = Timef.time.AddSeconds(REVIVAL_SEC);
                    if (OnDeath != null)
                        OnDeath();
                }
            }
            else
            {
                // Non-dragon units raise OnDeath at once, with no revive time set.
                if (OnDeath != null)
                    OnDeath();
            }
        }
    }

    private void startRevivalTimer()
    {
        if (DateTime.MinValue != m_reviveTime)
        {
            Debug.Log("startRevivalTimer");

            // Remaining time to revival; negative when the revive time has already passed.
            TimeSpan span = m_reviveTime - Timef.time;
            if (null == m_reviveTimer)
                m_reviveTimer = new Timer();

            // Interval must be positive, so a past or present revive time becomes 1 ms and fires
            // almost at once; a revive time 90 seconds ahead gives 90000.
            m_reviveTimer.Interval = Math.Max(1, span.TotalSeconds * 1000);
            // Each start adds a handler, so StopRevivalTimer must run before a restart to keep a
            // single subscription.
            m_reviveTimer.Elapsed += _reviveTimerElapsed;
            m_reviveTimer.Start();
        }
    }

    /// <summary>
    /// System.Timers raises Elapsed on a thread-pool thread, so the revival is queued for the main
    /// thread instead of running here.
    /// </summary>
    void _reviveTimerElapsed(object sender, ElapsedEventArgs e)
    {
        Debug.Log("_reviveTimerElapsed");

        // Stopping first keeps the auto-resetting timer from firing again.
        StopRevivalTimer();

        // The queue is shared with the main thread, so enqueueing happens under a lock on the
        // queue itself.
        lock (DDWWW.ExecuteOnMainThread)
        {
            DDWWW.ExecuteOnMainThread.Enqueue(() =>
            {
                onRevival(ReviveType.time, null);
            });
        }
    }

    public void StopRevivalTimer()
    {
        // Stops the timer and removes the handler, but keeps the Timer object for reuse by
        // startRevivalTimer.
        if (null != m_reviveTimer)
        {
            m_reviveTimer.Stop();
            m_reviveTimer.Elapsed -= _reviveTimerElapsed;
        }
    }
}

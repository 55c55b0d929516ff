/*
 * Keeps two maps of buffs for the user. Personal buffs are updated in place from server JSON. Team
 * buffs are rebuilt from scratch from a list of team buff ids. ChangeBuff fires once for each
 * personal entry parsed, and RefreshCallback fires once after each team rebuild. Static helpers
 * map unit status types onto BuffType, and team entries are narrowed to the three team stat types.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The user's buffs: personal ones from the server's "buff" object (keys are BuffType names, e.g.
/// {"HP": {"value": 10}} or {"HP": 10}) and team bonuses summed from the TeamBuff rows of the active ids.
/// </summary>
public class BuffPool
{
    /// <summary>
    /// An entry is created the first time its type arrives and is updated after that; nothing here
    /// removes entries.
    /// </summary>
    public Dictionary<BuffType, Buff> Buffs = new Dictionary<BuffType, Buff>();
    /// <summary>
    /// Rebuilt on every UpdateTeamBuffs call, and it only ever holds TeamHP, TeamAttack and
    /// TeamDefence.
    /// </summary>
    public Dictionary<BuffType, Buff> TeamBuffs = new Dictionary<BuffType, Buff>();
    public List<int> TeamBuffIds = new List<int>();

    public event Action<Buff> ChangeBuff;
    public event Action RefreshCallback;

    /// <summary>
    /// Returns null when the type has no entry yet.
    /// </summary>
    public Buff GetBuff(BuffType buffType)
    {
        Buff buff;
        Buffs.TryGetValue(buffType, out buff);
        return buff;
    }

    public float GetTeamBuff(BuffType buffType)
    {
        Buff buff;
        // A team type that is missing counts as 0, so callers can add it without checking first.
        return TeamBuffs.TryGetValue(buffType, out buff) ? buff.value : 0f;
    }

    public void Updates(JSONObject data)
    {
        if (data == null || data.Data == null)
            return;

        foreach (KeyValuePair<string, object> kvp in data.Data)
        {
            BuffType buffType;
            // Keys that are not BuffType names are skipped without any error.
            if (!Enum.TryParse(kvp.Key, out buffType))
                continue;

            JSONObject entry = data.GetJSONObject(kvp.Key);
            // If the key holds an object, its value field is read; otherwise the key's own number
            // is read. Both shapes shown in the summary give 10.
            float value = entry != null ? entry.GetFloat("value") : data.GetFloat(kvp.Key);
            Buff buff = GetBuff(buffType);
            if (buff == null)
            {
                buff = new Buff(buffType, value);
                Buffs.Add(buffType, buff);
            }
            else
            {
                buff.value = value;
            }

            // This fires for every key that parses, even when the value did not change.
            if (ChangeBuff != null)
                ChangeBuff(buff);
        }
    }

    /// <summary>
    /// Team bonuses grant HP, Attack and Defence percentages, kept as TeamHP, TeamAttack and
    /// TeamDefence.
    /// </summary>
    public void UpdateTeamBuffs(List<int> teamBuffIds)
    {
        TeamBuffIds = teamBuffIds != null ? teamBuffIds : new List<int>();
        // Clearing first means that ids no longer in the list lose their bonuses.
        TeamBuffs.Clear();

        for (int i = 0; i < TeamBuffIds.Count; i++)
        {
            TeamBuffData teamBuffData = TeamBuffTable.GetData(TeamBuffIds[i]);
            if (!teamBuffData)
                continue;

            foreach (KeyValuePair<BuffType, float> kvp in teamBuffData.Datas)
            {
                // Each table entry is mapped through ConvertTeamType. HP becomes TeamHP, and any
                // type other than HP, Attack or Defence maps to None and is dropped.
                BuffType buffType = ConvertTeamType(kvp.Key);
                if (buffType == BuffType.None)
                    continue;

                // Ids that grant the same stat add up: one id giving Attack 5 and another giving
                // Attack 3 leave TeamAttack at 8.
                if (TeamBuffs.ContainsKey(buffType))
                    TeamBuffs[buffType].value += kvp.Value;
                else
                    TeamBuffs.Add(buffType, new Buff(buffType, kvp.Value));
            }
        }

        if (RefreshCallback != null)
            RefreshCallback();
    }

    /// <summary>
    /// Maps a status type onto the personal BuffType; any type not listed gives None.
    /// </summary>
    public static BuffType ConvertCharmType(EKUnitStatusType statusType)
    {
        switch (statusType)
        {
            case EKUnitStatusType.hp_up:
                return BuffType.HP;
            case EKUnitStatusType.atk_up:
                return BuffType.Attack;
            case EKUnitStatusType.def_up:
                return BuffType.Defence;
            case EKUnitStatusType.acc_up:
                return BuffType.Accuracy;
            case EKUnitStatusType.evasion_up:
                return BuffType.Evasion;
            case EKUnitStatusType.skillactication_up:
                return BuffType.SkillActicationChance;
            case EKUnitStatusType.fixeddamage_up:
                return BuffType.FixedDamage;
            case EKUnitStatusType.speed_up:
                return BuffType.AttackSpeed;
            default:
                return BuffType.None;
        }
    }

    /// <summary>
    /// The mapping has two steps. atk_up becomes Attack and then TeamAttack, while acc_up becomes
    /// Accuracy and then None.
    /// </summary>
    public static BuffType ConvertTeamBuffType(EKUnitStatusType statusType)
    {
        return ConvertTeamType(ConvertCharmType(statusType));
    }

    private static BuffType ConvertTeamType(BuffType buffType)
    {
        switch (buffType)
        {
            case BuffType.HP:
                return BuffType.TeamHP;
            case BuffType.Attack:
                return BuffType.TeamAttack;
            case BuffType.Defence:
                return BuffType.TeamDefence;
            default:
                return BuffType.None;
        }
    }
}

/*
 * Base class for one kind of timed unit status on a battle unit. It keeps one entry per skill id
 * in mAttributeDic and a running power total that subclasses raise in _Apply and lower in _Clear.
 * The first Enter subscribes Update and Hit to the owner and EndTurn to the stage's OnStageEnd,
 * then adds or replaces that skill's entry. Each frame, hit or stage end counts every entry down
 * and removes the expired ones. When nothing is left, _End unsubscribes, clears the map and resets
 * power and isEnter, so a later Enter starts fresh.
 */
using CytaVan;
using System.Collections.Generic;
using UnityEngine;

public class EKUnitStatus
{
    public bool isEnter { get; private set; }

    public Lorneren.BattleUnit owner;
    private EKUnitStatusType mStatusType;
    /// <summary>
    /// Keyed by skill id, so one skill never stacks with itself; entries from different skills
    /// coexist and their powers add up in power.
    /// </summary>
    public Dictionary<string, EKUnitStatusData> mAttributeDic = new Dictionary<string, EKUnitStatusData>();
    /// <summary>
    /// Holds the keys that expired during one pass, because the dictionary cannot be changed while
    /// it is being enumerated; Update, Hit and EndTurn each clear it before reuse.
    /// </summary>
    private List<string> removeList = new List<string>();

    // variable
    private CSecureVar<float> se_power = new CSecureVar<float>();
    public float power
    {
        get
        {
            return se_power.Get();
        }
        protected set
        {
            se_power.Set(value);
        }
    }

    /// <summary>
    /// Maps each *_up type to its matching *_down type; any other value, the down types included,
    /// gives None.
    /// </summary>
    public static EKUnitStatusType ConvertDebuffType(EKUnitStatusType unitStatusType)
    {
        switch (unitStatusType)
        {
            case EKUnitStatusType.atk_up:
                return EKUnitStatusType.atk_down;
            case EKUnitStatusType.def_up:
                return EKUnitStatusType.def_down;
            case EKUnitStatusType.acc_up:
                return EKUnitStatusType.acc_down;
            case EKUnitStatusType.evasion_up:
                return EKUnitStatusType.evasion_down;
            case EKUnitStatusType.skillactication_up:
                return EKUnitStatusType.skillactication_down;
            case EKUnitStatusType.fixeddamage_up:
                return EKUnitStatusType.fixeddamage_down;
            case EKUnitStatusType.speed_up:
                return EKUnitStatusType.speed_down;
        }

        return EKUnitStatusType.None;
    }

    public virtual void Init(Lorneren.BattleUnit unit)
    {
        owner = unit;
        power = 0;
    }

    // 시작
    public virtual void Enter(string skillId, EKSkillData.Attribute attribute)
    {
        // Handlers are attached only while the status is inactive, so repeated Enters never
        // register them twice; _End detaches them and resets isEnter.
        if (!isEnter)
        {
            if (owner != null)
            {
                owner.OnUpdate += Update;
                owner.OnHit += Hit;
            }

            Lorneren.BattleStage.Instance.OnStageEnd += EndTurn;

            isEnter = true;
        }

        var statusData = new EKUnitStatusData(attribute);
        // The first entry added to an empty map runs _Start, which resets power to 0. This relies on
        // subclasses adding power only in _Apply.
        if (!mAttributeDic.ContainsKey(skillId))
        {
            mAttributeDic.Add(skillId, statusData);
            if (mAttributeDic.Count == 1)
                _Start();
            _Apply(statusData);
        }
        else
        {
            // For a skill that is already present, the new attribute wins only at equal or higher
            // power. With an existing 10, a new 8 is ignored; a new 12 first clears the 10, then
            // applies 12, so power rises by 2 and the countdown restarts.
            if (mAttributeDic[skillId].power <= attribute.power)
            {
                _Clear(mAttributeDic[skillId]);
                mAttributeDic[skillId] = statusData;
                _Apply(statusData);
            }
        }
    }

    // 종료
    public virtual void Exit()
    {
        // Clears every entry so their power comes off, then runs _End; _End does nothing unless
        // the status was entered.
        foreach (var data in mAttributeDic)
        {
            _Clear(data.Value);
        }

        _End();
    }

    protected virtual void _Start()
    {
        power = 0;
    }

    // 적용
    protected virtual void _Apply(EKUnitStatusData attribute)
    {
        if (attribute != null)
        {
            attribute.Apply();
        }
    }

    // 해제
    protected virtual void _Clear(EKUnitStatusData attribute)
    {
    }

    // 종료후 효과
    protected virtual void _End()
    {
        if (isEnter)
        {
            if (owner != null)
            {
                owner.OnUpdate -= Update;
                owner.OnHit -= Hit;
            }

            Lorneren.BattleStage.Instance.OnStageEnd -= EndTurn;

            mAttributeDic.Clear();
            power = 0;
            isEnter = false;
        }
    }

    /// <summary>
    /// Clears each collected key before removing it, so power drops by that entry's amount, then
    /// ends the status if _EndCheck reports nothing left.
    /// </summary>
    protected void _Remove()
    {
        for (int i = 0; i < removeList.Count; ++i)
        {
            if (mAttributeDic.ContainsKey(removeList[i]))
            {
                _Clear(mAttributeDic[removeList[i]]);
                mAttributeDic.Remove(removeList[i]);
            }
        }

        if (_EndCheck())
        {
            _End();
        }
    }

    public virtual void Update()
    {
        // Runs on each owner update while entered; only Time-type entries age here, and all other
        // types report alive.
        removeList.Clear();
        foreach (var data in mAttributeDic)
        {
            if (data.Value.UpdateApply(owner) == false)
                removeList.Add(data.Key);
        }

        _Remove();
    }

    public virtual void Hit()
    {
        // Runs on each owner hit; only HitCount-type entries lose a charge.
        removeList.Clear();
        foreach (var data in mAttributeDic)
        {
            if (data.Value.DecreaseHitCount() == false)
                removeList.Add(data.Key);
        }

        _Remove();
    }

    public virtual void EndTurn()
    {
        // Runs when the stage raises OnStageEnd; only Turn-type entries count down.
        removeList.Clear();
        foreach (var data in mAttributeDic)
        {
            if (data.Value.DecreaseTurnCount() == false)
                removeList.Add(data.Key);
        }

        _Remove();
    }

    /// <summary>
    /// Drops one skill's entry. With endCheck false, the status stays subscribed even once the map
    /// is empty, until EndCheck or Exit is called.
    /// </summary>
    public void Out(string skillId, bool endCheck = true)
    {
        if (!mAttributeDic.ContainsKey(skillId))
        {
            return;
        }

        _Clear(mAttributeDic[skillId]);
        mAttributeDic.Remove(skillId);
        if (endCheck && mAttributeDic.Count == 0)
        {
            _End();
        }
    }

    public void EndCheck()
    {
        if (_EndCheck())
        {
            _End();
        }
    }

    /// <summary>
    /// Virtual so a subclass can decide when the status ends; the base ends it once no entries
    /// remain.
    /// </summary>
    protected virtual bool _EndCheck()
    {
        return mAttributeDic.Count == 0;
    }
}

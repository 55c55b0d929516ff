/*
 * Wraps one skill attribute applied as a status and tracks how much of it remains, counted in
 * seconds, hits or turns depending on its applyType.
 */
using CytaVan;
using UnityEngine;

// 1. 적용상태
// 2. 남은 중첩 횟수
public class EKUnitStatusData
{
    private EKSkillData.Attribute attribute;

    /// <summary>
    /// Zero until Apply copies attribute.applyPower into it; it is a float so Time entries can
    /// count fractional seconds.
    /// </summary>
    public float remainApplyCount { get; private set; }

    public float power
    {
        get
        {
            return attribute.power;
        }
    }

    public EKUnitStatusData(EKSkillData.Attribute attribute = null)
    {
        this.attribute = attribute;
        remainApplyCount = 0;
    }

    public void Apply()
    {
        remainApplyCount = attribute.applyPower;
    }

    /// <summary>
    /// Each decrease method changes the count only for its own applyType and returns true for every
    /// other type, so an entry expires only through its own kind of event. A HitCount entry with
    /// applyPower 3 survives two hits and is reported dead on the third.
    /// </summary>
    public bool UpdateApply(Lorneren.BattleUnit owner)
    {
        bool isLive = true;

        switch (attribute.applyType)
        {
            case EKApplyType.Time:
                remainApplyCount -= Time.deltaTime;
                isLive = remainApplyCount > 0;
                break;
        }

        return isLive;
    }

    public bool DecreaseHitCount()
    {
        bool isLive = true;

        if (attribute.applyType == EKApplyType.HitCount)
        {
            remainApplyCount--;
            isLive = remainApplyCount > 0;
        }

        return isLive;
    }

    public bool DecreaseTurnCount()
    {
        bool isLive = true;

        if (attribute.applyType == EKApplyType.Turn)
        {
            remainApplyCount--;
            isLive = remainApplyCount > 0;
        }

        return isLive;
    }
}

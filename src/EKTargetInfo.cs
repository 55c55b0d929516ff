/*
 * Bundles who an action targets: a group, a selection type and a count, with the count kept in a
 * CSecureVar. Both the constructor and SetInfo default to Enemy, Random and 1. SetInfo rewrites
 * all three at once, so omitting an argument resets that part to its default rather than keeping
 * the old value.
 */
using System;
using CytaVan;


/// <summary>
/// 행동 타겟 정보
/// </summary>
public class EKTargetInfo : Nullable
{
    /// <summary>
    /// 타겟 그룹
    /// </summary>
    public EKTargetGroup targetGroup { get; private set; }
    /// <summary>
    /// 타겟 타임
    /// </summary>
    public EKTargetType targetType { get; private set; }
    /// <summary>
    /// 타겟 수량
    /// </summary>
    private CSecureVar<int> se_targetCount = new CSecureVar<int>();
    public int targetCount
    {
        get
        {
            return se_targetCount.Get();
        }
        private set
        {
            se_targetCount.Set(value);
        }
    }

    public EKTargetInfo(EKTargetGroup targetGroup = EKTargetGroup.Enemy, EKTargetType targetType = EKTargetType.Random, int targetCount = 1)
    {
        this.targetGroup = targetGroup;
        this.targetType = targetType;
        this.targetCount = targetCount;
    }

    public void SetInfo(EKTargetGroup targetGroup = EKTargetGroup.Enemy, EKTargetType targetType = EKTargetType.Random, int targetCount = 1)
    {
        this.targetGroup = targetGroup;
        this.targetType = targetType;
        this.targetCount = targetCount;

    }
}

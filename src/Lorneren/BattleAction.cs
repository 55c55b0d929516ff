/*
 * Describes one attack or skill use in battle and applies it to its targets. The action holds its
 * source (a caster or a camp, unit data, and an optional skill), hit counters, and per-target miss
 * and critical results keyed by BattleUnit. ApplyAction either runs a plain attack against the
 * targets it is given or walks the skill's attributes. For the skill, it resolves targets through
 * BattleStage.Instance and handles each attribute by its action type. Evasion and status rolls
 * happen only when currentHit is 1, so later hits of a multi-hit skill reuse the first hit's miss
 * result.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lorneren {
    [System.Serializable]
    public class BattleAction  {
        
        /// <summary>
        /// 기본 공격일때 몇번 반복하는지 : (타입이 Attack일 경우)
        /// </summary>
        public static int DEFAULT_FLY_COUNT = 2;
        
        /// <summary>
        /// BattleAction 타입
        /// </summary>
        public enum ActionType
        {
            Attack,     // 기본 공격
            Skill,      // 스킬 사용
        }

        /// <summary>
        /// 행동 종류
        /// </summary>
        public ActionType actionType;

        public EKSkillData skill;
        public BattleUnit caster;
        public TObject.CampType campType;
        public BattleUnitData battleUnitData;


        /// <summary>
        /// 진행 상황
        /// </summary>
        public enum Progress
        {
            Start,
            End,
        }

        /// <summary>
        /// Counts the remaining repeats of this action; isFlyAction is true only while this count
        /// is above zero.
        /// </summary>
        public int remainFlyCount = 0;
        public bool isFlyAction
        {
            get
            {
                return remainFlyCount > 0;
            }
        }

        /// <summary>
        /// Starts at End.
        /// </summary>
        public Progress progress = Progress.End;

        /// <summary>
        /// ApplyAction treats currentHit 1 as the first hit, the only one that rolls evasion or
        /// applies buffs, debuffs, status removal and Param effects.
        /// </summary>
        public int hitCount = 1;
        public float hitTime = 1f;
        public int currentHit = 1;

        /// <summary>
        /// Holds a critical multiplier per target for this action; a target with no entry reads as
        /// 1 through GetCriticalValDic.
        /// </summary>
        public Dictionary<BattleUnit, float> criticalValDic = new Dictionary<BattleUnit, float>();

        public float GetCriticalValDic(BattleUnit battleUnit)
        {
            if (!criticalValDic.ContainsKey(battleUnit))
            {
                return 1f;
            }
            else
            {
                return criticalValDic[battleUnit];
            }
        }
        /// <summary>
        /// Adds the entry or overwrites it, so setting the same unit twice keeps the last value.
        /// </summary>
        public void SetCriticalValDic(BattleUnit battleUnit, float val)
        {
            if (!criticalValDic.ContainsKey(battleUnit))
            {
                criticalValDic.Add(battleUnit, val);
            }
            else
            {
                criticalValDic[battleUnit] = val;
            }
        }

        /// <summary>
        /// Holds the miss result per target, written on the first hit of a non-PVP skill attack and
        /// read on every hit; a target with no entry counts as not missed.
        /// </summary>
        public Dictionary<BattleUnit, bool> isMissDic = new Dictionary<BattleUnit, bool>();
        public bool GetIsMiss(BattleUnit battleUnit)
        {
            if (!isMissDic.ContainsKey(battleUnit))
            {
                return false;
            }
            else
            {
                return isMissDic[battleUnit];
            }
        }
        /// <summary>
        /// Adds the entry or overwrites it, so the latest roll for a unit replaces the earlier one.
        /// </summary>
        public void SetIsMiss(BattleUnit battleUnit, bool val)
        {
            if (!isMissDic.ContainsKey(battleUnit))
            {
                isMissDic.Add(battleUnit, val);
            }
            else
            {
                isMissDic[battleUnit] = val;
            }
        }
        /// <summary>
        /// Copies the core fields from the other action; campType, hitTime and both per-target
        /// dictionaries keep this instance's values.
        /// </summary>
        public void SetData(BattleAction other)
        {
            this.battleUnitData = other.battleUnitData;
            this.actionType = other.actionType;
            this.skill = other.skill;
            this.caster = other.caster;
            this.progress = other.progress;
            this.remainFlyCount = other.remainFlyCount;
            this.hitCount = other.hitCount;
            this.currentHit = other.currentHit;
        }
        /// <summary>
        /// Builds the new action from the argument through SetData, not from this instance.
        /// </summary>
        public BattleAction Clone(BattleAction other)
        {
            BattleAction newAction = new BattleAction();
            newAction.SetData(other);
            return newAction;
        }

        /// <summary>
        /// With null targets, a plain attack does nothing, while a skill resolves its own targets.
        /// </summary>
        public void ApplyAction(List<BattleUnit> targets = null)
        {
            float attack = battleUnitData.Attack;

            // The plain attack path needs both the Attack type and no skill; an Attack that
            // carries a skill goes through the skill path.
            if (actionType == ActionType.Attack && skill == null)
            { 
                if (null != targets)
                {
                    for (int i = 0; i < targets.Count; ++i)
                    {
                        if (!targets[i].isActive) continue;

                        // CheckEvasion receives the attacker's accuracy, and a true result leads
                        // to Miss instead of Damage.
                        if (!targets[i].CheckEvasion(battleUnitData.Accuracy))
                        {
                            targets[i].Damage(this);
                        }
                        else
                        {
                            targets[i].Miss();
                        }
                    }
                }
            }
            else
            {
                EKTargetGroup targetGroup = skill.targetInfo.targetGroup;
                // found records that the caller supplied the targets; a change of target group
                // then ends the attribute loop instead of resolving new targets.
                bool found = false;
                
                // scope check
                if (null == targets)
                {
                    // Targets are resolved from the caster when one is set, otherwise from
                    // campType alone.
                    if (caster != null)
                        targets = BattleStage.Instance.GetTargetUnit(caster, skill.targetInfo);
                    else
                        targets = BattleStage.Instance.GetTargetUnit(campType, skill.targetInfo);
                }
                else
                {
                    found = true;
                }


                // Attributes are applied in order and share the current target list until one
                // names another target group. For example, with skill group Enemy and attribute
                // groups Enemy, Enemy, Ally, the Enemy targets serve the first two attributes and
                // Ally targets are queried for the third; with caller-supplied targets, the loop
                // ends before the third.
                for (int i = 0; i < skill.attributes.Count; ++i)
                {
                    if (targetGroup != skill.attributes[i].targetInfo.targetGroup)
                    { 
                        if (found)
                            break;

                        targetGroup = skill.attributes[i].targetInfo.targetGroup;
                        if (caster != null)
                            targets = BattleStage.Instance.GetTargetUnit(caster, skill.attributes[i].targetInfo);
                        else
                            targets = BattleStage.Instance.GetTargetUnit(campType, skill.attributes[i].targetInfo);
                    }
                    
                    switch (skill.attributes[i].actionType)
                    { 
                        case EKActionType.Attack:
                            for (int j = 0; j < targets.Count; ++j)
                            {
                                if (!targets[j].isActive) continue;

                                // PVP stages skip the evasion roll and damage every active target.
                                if (BattleStage.Instance.isPVPStage)
                                {
                                    targets[j].Damage(this, skill.attributes[i]);
                                }
                                else
                                {
                                    // Evasion is rolled only on the first hit and stored, so a
                                    // target that missed on hit 1 is missed by every later hit of
                                    // this action.
                                    if(currentHit == 1 ) SetIsMiss(targets[j], targets[j].CheckEvasion(battleUnitData.Accuracy));

                                    if (!GetIsMiss(targets[j]))
                                    {
                                        targets[j].Damage(this, skill.attributes[i]);
                                    }
                                    else
                                    {
                                        targets[j].Miss();
                                    }
                                }
                            }
                            break;

                        case EKActionType.Heal:
                            for (int j = 0; j < targets.Count; ++j)
                            {
                                if (!targets[j].isActive) continue;

                                // Healing runs on every hit and on PVP stages too, unlike the
                                // status effects below.
                                targets[j].Recovery(this, skill.attributes[i]);
                            }
                            break;

                        case EKActionType.Buff:
                        case EKActionType.Debuff:
                            // Status effects apply once, on the first hit, and never on PVP
                            // stages.
                            if (currentHit == 1 && !BattleStage.Instance.isPVPStage)
                            {
                                for (int j = 0; j < targets.Count; ++j)
                                {
                                    if (!targets[j].isActive) continue;

                                    // For example, with successRate 30 the status is applied when
                                    // the roll is 0 through 29; any other roll shows a miss.
                                    if (Util.Rand(0, 99) < skill.attributes[i].successRate)
                                    {
                                        targets[j].ApplyStatus(skill.key, skill.attributes[i]);
                                    }
                                    else
                                    {
                                        // miss  
                                        targets[j].Miss();
                                    }
                                }
                            }
                            break;

                        case EKActionType.RemoveBuff:
                        case EKActionType.RemoveDebuff:
                            if (currentHit == 1 && !BattleStage.Instance.isPVPStage)
                            {
                                for (int j = 0; j < targets.Count; ++j)
                                {
                                    if (!targets[j].isActive) continue;

                                    // Removes statuses of the attribute's statusType and passes
                                    // the skill key along.
                                    targets[j].RemoveStatus(skill.attributes[i].actionData.statusType, skill.key);
                                }
                            }
                            break;

                        case EKActionType.Param:
                            if (currentHit == 1 && !BattleStage.Instance.isPVPStage)
                            {
                                TObject.CampType target = campType;
                                // An Enemy target group switches to the camp opposite this
                                // action's campType; any other group keeps the action's own camp,
                                // even when a caster is set.
                                if (skill.attributes[i].targetInfo.targetGroup == EKTargetGroup.Enemy) target = campType == TObject.CampType.Player ? TObject.CampType.Enemy : TObject.CampType.Player;
                                BattleStage.Instance.ApplySkillBuff(skill.key, target, skill.attributes[i]);
                            }
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Zeroing the count makes isFlyAction false.
        /// </summary>
        public void EndFlyAction()
        {
            remainFlyCount = 0;
        }
    }
}

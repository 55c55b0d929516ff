/*
 * Speed buff for a whole camp, using BattleStage's player or enemy unit dictionary depending on
 * campType. On start it puts an "effect_speedpotion" effect on each active unit, and on end it
 * hides those effects. Each apply or clear changes power, posts AttackSpeed to the buff UI, and
 * then picks the effect animation from the total: 50 or more plays speed_3, 30 to 49 plays
 * speed_2, and below 30 plays speed_1.
 */
using Lorneren;
using System.Collections.Generic;
using UnityEngine;
public class param_Speed_up : param_Base {
    public param_Speed_up() {
    }
    protected override void _Start() {
        base._Start();
        // ShowEffectObject hands back an existing stored effect unchanged. Hiding first removes
        // any such entry, so each active unit gets a new effect at its center.
        HideEffect();

        Dictionary<int,BattleUnit> battleUnitDic;
        if(campType==TObject.CampType.Player) {
            battleUnitDic = BattleStage.Instance.playerUnits;
        }
        else {
            battleUnitDic = BattleStage.Instance.enemyUnits;
        }

        foreach (var unit in battleUnitDic.Values) {
            if (unit.isActive) {
                // The small negative z puts the effect just in front of the unit's center
                // transform.
                Vector3 pos = new Vector3(0, 0, -0.001f);
			    unit.ShowEffectObject("effect_speedpotion", unit.objectSize.CenterTransform, pos);
            }
		}
    }

    public void HideEffect() {
         // Only active units are visited, so an inactive unit keeps any stored speed effect entry.
         Dictionary<int,BattleUnit> battleUnitDic;
        if(campType==TObject.CampType.Player) {
            battleUnitDic = BattleStage.Instance.playerUnits;
        }
        else {
            battleUnitDic = BattleStage.Instance.enemyUnits;
        }

        foreach (var unit in battleUnitDic.Values) {
            if (unit.isActive) {
                unit.HideEffectObject("effect_speedpotion");
            }
		}
    }

    protected override void _Apply(EKUnitStatusData attribute) {
        base._Apply(attribute);
        Lorneren.BattleStage.Instance.ShowStatusMessage(campType, EKUnitStatusMessage.MessageType.buff_Speed_up);
        power += attribute.power;
        if (UI_Singleton<GameLayer>.Instance.BuffUI) {
            buffCell = UI_Singleton<GameLayer>.Instance.BuffUI.Add(BuffType.AttackSpeed, attribute.power);
        }

        Dictionary<int,BattleUnit> battleUnitDic;
        if(campType==TObject.CampType.Player) {
            battleUnitDic = BattleStage.Instance.playerUnits;
        }
        else {
            battleUnitDic = BattleStage.Instance.enemyUnits;
        }

        // Every unit in the camp is checked, but only units holding a stored effect get an
        // animation change. For example, two applies of 20 give power 20 and speed_1, then 40 and
        // speed_2.
        foreach (var unit in battleUnitDic.Values) {
            var speedEffect = (SpineEffect)unit.GetEffectObject("effect_speedpotion");
            if (speedEffect != null) {
                if (power >= 50) {
                    speedEffect.PlayAnimation("speed_3");
                }
                else if (power >= 30) {
                    speedEffect.PlayAnimation("speed_2");
                }
                else {
                    speedEffect.PlayAnimation("speed_1");
                }
            }
        }
    }
    /// <summary>
    /// For example, clearing 20 from a power of 40 leaves 20, which drops the effect to speed_1.
    /// </summary>
    protected override void _Clear(EKUnitStatusData attribute) {
        power -= attribute.power;

        if (UI_Singleton<GameLayer>.Instance.BuffUI) {
            buffCell = UI_Singleton<GameLayer>.Instance.BuffUI.Add(BuffType.AttackSpeed, -attribute.power);
        }


        Dictionary<int,BattleUnit> battleUnitDic;
        if(campType==TObject.CampType.Player) {
            battleUnitDic = BattleStage.Instance.playerUnits;
        }
        else {
            battleUnitDic = BattleStage.Instance.enemyUnits;
        }

        foreach (var unit in battleUnitDic.Values) {
            var speedEffect = (SpineEffect)unit.GetEffectObject("effect_speedpotion");
            if (speedEffect != null) {
                if (power >= 50) {
                    speedEffect.PlayAnimation("speed_3");
                }
                else if (power >= 30) {
                    speedEffect.PlayAnimation("speed_2");
                }
                else {
                    speedEffect.PlayAnimation("speed_1");
                }
            }
        }
    }
    protected override void _End() {
        base._End();
        // The base end runs first, and then the effects are removed from the camp's active units.
        HideEffect();
    }
}

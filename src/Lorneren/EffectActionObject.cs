/*
 * Plays one pooled effect for a battle action at a position chosen by showType, applies the hit
 * after hitTime, and ends the action when the effect reports that it has finished. When no effect
 * could be shown, the action instead ends right after its hit. EndAction and HideObject cancel any
 * hit still waiting.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Lorneren
{
    /// <summary>
    /// 이펙트 액션 오브젝트
    /// 전펙트가 재생되고 hitTime후에 Hit처리후 애니매이션이 끝나면 EndAction처리
    /// </summary>
    public class EffectActionObject : ActionObject
    {
        public enum ShowType
        {
            /// <summary>
            /// 액션 포인트에서 실행
            /// </summary>
            ActionPointShow,
            /// <summary>
            /// 영역 센터에서 실행
            /// </summary>
            AreaCenterShow,
            /// <summary>
            /// 스테이지 센터에서 실행
            /// </summary>
            StageCenterShow
        }
        public ShowType showType;


        private Coroutine hitCoroutine;


        public float hitTime;
        public string effectName;
        public Vector3 effectRotation;


        public override void Init()
        {
            base.Init();
        }

        public override void StartAction(BattleAction action, Action callBack)
        {
            base.StartAction(action, callBack);
            //이펙트 실행

            Vector3 showPos = Vector3.zero;
            switch (showType)
            {
                case ShowType.ActionPointShow:
                    // Falls back to the caster's center when there is no action point transform.
                    showPos = (battleAction.caster.objectSize.ActionPointTransform != null) ? battleAction.caster.objectSize.ActionPointTransform.position : battleAction.caster.centerPos;
                    break;
                case ShowType.AreaCenterShow:
                    // Uses the area of the camp the caster's current target belongs to, so the
                    // caster must have a target.
                    showPos = (battleAction.caster.targetUnit.currentCamp == TObject.CampType.Player) ? BattleStage.Instance.playerAreaCenterPos.position : BattleStage.Instance.enemyAreaCenterPos.position;
                    break;
                case ShowType.StageCenterShow:
                    showPos = BattleStage.Instance.centerPos.position;
                    break;
            }
            // The pool calls back when the effect finishes, which is what normally ends the
            // action.
            var effectObject = Singleton<EffectObjectPool>.Instance.ShowObject(effectName, cachedTransform, showPos, true, () =>
            {
                EndAction();
            });

            if(effectObject is SpineEffect)
            {
                ((SpineEffect)effectObject).PlayAnimation("animation", false, true);
                // Spine effects flip horizontally when the camp's underlying value is not 0.
                effectObject.cachedTransform.localScale = new Vector3((int)battleAction.campType == 0 ? 1 : -1, 1.0f, 1.0f);
            }
            else if (effectObject != null)
            {
                // Other effects turn 180 degrees about y when the camp's underlying value is 0, on
                // top of effectRotation.
                effectObject.cachedTransform.rotation = Quaternion.Euler(new Vector3(effectRotation.x, effectRotation.y + ((int)battleAction.campType == 0 ? 180 : 0), effectRotation.z));
            }
            
            if (hitTime > 0.0f)
            {
                // Passes whether the coroutine must end the action itself after the delayed hit.
                hitCoroutine = StartCoroutine(_Hit(effectObject == null));
            }
            else
            {
                Hit(1);
                // Without an effect no end callback comes, so the action ends after its hit.
                if (effectObject == null)
                {
                    EndAction();
                }
            }
        }

        public override void SetPause(bool isPause)
        {
            base.SetPause(isPause);
        }

        /// <summary>
        /// 액션 오브젝트 종료.
        /// </summary>
        public override void EndAction()
        {
            base.EndAction();
            // Stops a pending hit so an action ended early does not hit afterwards.
            if (hitCoroutine != null)
            {
                StopCoroutine(hitCoroutine);
            }
            hitCoroutine = null;
        }

        public override void HideObject()
        {
            base.HideObject();
            if(hitCoroutine != null)
            {
                StopCoroutine(hitCoroutine);
            }
            hitCoroutine = null;
        }

        private IEnumerator _Hit(bool endAfterHit)
        {
            yield return new WaitForSeconds(hitTime);
            Hit(1);
            if (endAfterHit)
            {
                // Cleared before EndAction so EndAction does not try to stop this coroutine while
                // it is still running.
                hitCoroutine = null;
                EndAction();
            }
        }
    }

}

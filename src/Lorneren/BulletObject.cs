/*
 * Drives a thrown or shown weapon sprite on a Spine skeleton. ThrowWeapon records a start and a
 * target, optionally plays a show animation, then enters Throw. While in Throw, _UpdateThrowWeapon
 * moves the bullet toward the target, and a trigger contact with the target's collider can also
 * end the flight; both go through HitThrowWeapon. HitThrowWeapon plays an end animation if one
 * exists, then HideBullet parks the bullet off-screen, returns it to Idle and fires the stored end
 * callback once. ShowWeapon instead plays only the show animation and hides afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Spine.Unity;

namespace Lorneren
{
    /// <summary>
    /// 투척무기
    /// </summary>
    public class BulletObject : MonoBehaviour
    {
        /// <summary>
        /// 투척무기의 방향
        /// </summary>
        public enum BulletDir
        {
            Left = -1,
            Right = 1
        }

        /// <summary>
        /// 투척무기 상태
        /// </summary>
        public enum BulletState
        {
            Idle,
            Show,
            Throw,
            Hit
        }

        /// <summary>
        /// Idle means parked and ready to take a new start position. Throw is the only state in
        /// which movement and trigger hits happen.
        /// </summary>
        private BulletState m_currentState;
        /// <summary>
        /// 현재 상태
        /// </summary>
        public BulletState CurrentState { get => m_currentState; }
        /// <summary>
        /// 투척무기가 공격한 대상 유닛
        /// </summary>
        public BattleUnit targetUnit { get; private set; }
        /// <summary>
        /// 투척중일때 방향 수정되도록
        /// </summary>
        public bool isGuidedMissile = true;

        /// <summary>
        /// 투척 애니매이션
        /// </summary>
        public Spine.Unity.SkeletonAnimation skeletonAnimation;
        /// <summary>
        /// Fetched or added in _Inited when left unassigned, so it exists after Awake.
        /// </summary>
        public SpineAnimationManager spineAnimationManager;
        /// <summary>
        /// 공격 액션 데이터
        /// </summary>
        public SpineActionObject spineActionObject;
        /// <summary>
        /// Filled on the first access of cachedTransform to avoid repeated transform lookups.
        /// </summary>
        private Transform m_cachedTransform;
        /// <summary>
        /// object
        /// </summary>
        public Transform cachedTransform
        {
            get
            {
                if (m_cachedTransform == null)
                {
                    m_cachedTransform = transform;
                }
                return m_cachedTransform;
            }
        }
        /// <summary>
        /// 날라가는 시작 장소. 캐릭터의 손의 위치
        /// </summary>
        private Vector3 m_startPosition;
        /// <summary>
        /// 날라가는 타겟 장소. target pos
        /// </summary>
        private Vector3 m_targetPosition;
        /// <summary>
        /// 현재 날라가는중의 장소.
        /// </summary>
        private Vector3 m_currentPosition;
        /// <summary>
        /// 타겟까지의 거리
        /// </summary>
        private float m_targetDistance;
        /// <summary>
        /// 날라간 거리
        /// </summary>
        private float m_moveDistance;
        /// <summary>
        /// 방향
        /// </summary>
        private BulletDir m_dir = BulletDir.Right;
        /// <summary>
        /// 액션 데이터
        /// </summary>
        public BattleAction battleAction = new BattleAction();


        private bool m_isThrow;
        /// <summary>
        /// true일경우 던지는중 날아가는중이다.
        /// </summary>
        public bool isThrow { get => m_isThrow; }
        public bool isRotate = false;
        private float m_throwTimer = 0.0f;
        private float m_throwTime;
        private float m_throwPower;
        private float m_throwDistance;
        public bool isPause { get; private set; } = false;


        /// <summary>
        /// Held from ThrowWeapon or ShowWeapon until HideBullet invokes and clears it.
        /// </summary>
        private Action endCallBack;

        private void Awake()
        {
            _Inited();
        }

        private void _Inited()
        {
            gameObject.layer = LayerMask.NameToLayer("BattleWeapon");

            if (skeletonAnimation == null)
            {
                skeletonAnimation = GetComponent<SkeletonAnimation>();
            }

            if (spineAnimationManager == null)
            {
                spineAnimationManager = GetComponent<SpineAnimationManager>();
                if (spineAnimationManager == null)
                {
                    spineAnimationManager = gameObject.AddComponent<SpineAnimationManager>();
                }
            }

            // Parks the bullet at Idle from the start. No callback is stored yet, so none fires.
            HideBullet();
        }

        /// <summary>
        /// 방향 설정
        /// </summary>
        /// <param name="dir"></param>
        public void SetDir(BulletDir dir)
        {
            // Scale only changes when the direction does. m_dir starts at Right, which matches an
            // unflipped scale.
            if (m_dir != dir)
            {
                if (dir == BulletDir.Left)
                {
                    cachedTransform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
                }
                else
                {
                    cachedTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                }

                m_dir = dir;
            }
        }

        public void SetSpineActionObject(SpineActionObject spineActionObject)
        {
            this.spineActionObject = spineActionObject;
        }

        public void SetTimeScale(float time)
        {
            // Time scale changes are ignored mid-flight, so the looping throw animation keeps its
            // speed.
            if(m_currentState == BulletState.Throw)
            {
                return;
            }
            if (spineAnimationManager != null)
            {
                spineAnimationManager.SetTimeScale(time);
            }
        }

        public void SetPause(bool isPause)
        {
            this.isPause = isPause;
            if (spineAnimationManager != null)
            {
                if (isPause)
                {
                    spineAnimationManager.Pause();
                }
                else
                {
                    spineAnimationManager.Play();
                }
            }
        }

        /// <summary>
        /// 무기 숨기기
        /// </summary>
        public void HideBullet(bool callEndCallback = true)
        {
            // Moved far below the scene instead of being deactivated, so the object stays active
            // for reuse.
            cachedTransform.position = new Vector3(0.0f, -99999.0f, 0.0f);
            spineAnimationManager.Stop();
            m_currentState = BulletState.Idle;
            targetUnit = null;
            // Passing false discards the pending callback without running it. Either way it is
            // cleared, so it fires at most once.
            if (callEndCallback)
            {
                if (endCallBack != null)
                {
                    endCallBack.Invoke();
                }
            }
            endCallBack = null;
        }

        /// <summary>
        /// 원거리 무기 투척
        /// </summary>
        public void ThrowWeapon(Vector3 startPosition, BattleUnit targetUnit, float maxRange, BattleAction action, Action endCallBack = null)
        {
            // Only an idle bullet takes the new start point. A bullet already moving keeps its
            // current position and start.
            if (m_currentState == BulletState.Idle)
            {
                m_startPosition = startPosition;
                cachedTransform.position = m_startPosition;
            }

            this.targetUnit = targetUnit;
            this.battleAction = action;
            this.endCallBack = endCallBack;

            // Enemy casters throw to the left, which flips the sprite.
            SetDir(action.caster.currentCamp == TObject.CampType.Enemy ? BulletDir.Left : BulletDir.Right);

            m_targetPosition = targetUnit.centerPos;
            // The target's z is forced to the start's z so distances and movement stay in one
            // plane.
            m_targetPosition.z = m_startPosition.z;
            m_currentPosition = cachedTransform.position;

            m_throwDistance = Vector2.Distance(m_startPosition, m_targetPosition);
            // Ratio of throw distance to range. For example, a target 3 units away with maxRange 6
            // gives 0.5.
            m_throwPower = m_throwDistance / maxRange;
            // With a show animation, Throw begins only when that animation ends, so the bullet
            // does not move during it. Otherwise flight starts at once.
            if (spineAnimationManager.GetAnimation("show") != null)
            {
                spineAnimationManager.CrossFadeAuto("show", false, 1.0f, 0);
                spineAnimationManager.EndEventTrigger = () =>
                {
                    m_currentState = BulletState.Throw;
                    spineAnimationManager.CrossFadeAuto("throw", true, 1.0f, 0);
                    spineAnimationManager.EventTrigger = null;
                };
            }
            else
            {
                m_currentState = BulletState.Throw;
                spineAnimationManager.CrossFadeAuto("throw", true, 1.0f, 0);
            } 
        }

        /// <summary>
        /// 원거리 무기 표시
        /// </summary>
        public void ShowWeapon(Vector3 startPosition, List<BattleUnit> targetUnits, BattleAction action, Action endCallBack = null)
        {
            if (m_currentState == BulletState.Idle)
            {
                m_startPosition = startPosition;
                cachedTransform.position = m_startPosition;
            }

            this.battleAction = action;
            this.endCallBack = endCallBack;

            SetDir(action.caster.currentCamp == TObject.CampType.Enemy ? BulletDir.Left : BulletDir.Right);

            // ShowWeapon does not set Throw. The show animation plays once, and its end hides the
            // bullet, which fires the end callback.
            spineAnimationManager.CrossFadeAuto("show", false, 1.0f, 0);
            spineAnimationManager.EndEventTrigger = () =>
            {
                HideBullet();

            };
        }

        /// <summary>
        /// 원거리 무기 표시
        /// </summary>
        public void ShowWeapon(Vector3 startPosition, BattleUnit targetUnit, BattleAction action = null, Action endCallBack = null)
        {
            // Wraps the single target in a list for the list overload.
            List<BattleUnit> battleUnits = new List<BattleUnit>();
            battleUnits.Add(targetUnit);

            ShowWeapon(startPosition, battleUnits, action, endCallBack);
        }


        /// <summary>
        /// 던지기 무기 연출 업데이트
        /// </summary>
        private void _UpdateThrowWeapon()
        {
            if (m_currentState == BulletState.Throw)
            {
                // A guided bullet re-reads the target's center on every update, so it follows a
                // moving target. Otherwise it flies to the point recorded at throw time.
                if (isGuidedMissile)
                {
                    m_targetPosition = targetUnit.centerPos;
                    m_targetPosition.z = m_startPosition.z;
                }

                float targetDistance = Vector2.Distance(m_currentPosition, m_targetPosition);
                // Arrival means being within 0.02 units in x and y. This ends the flight even when
                // no trigger contact happens.
                if (targetDistance < 0.02f)
                {
                    HitThrowWeapon(targetUnit);
                    
                }
                else
                {
                    float progress = 1.0f - (targetDistance / m_throwDistance);
                   
                    // Advances at a fixed speed from the action object without overshooting the
                    // target. For example, throwSpeed 10 over a 0.02 s frame moves 0.2 units.
                    // spineActionObject must have been set before the flight starts.
                    m_currentPosition = Vector3.MoveTowards(m_currentPosition, m_targetPosition, spineActionObject.throwSpeed * Time.deltaTime);
                    Vector3 currentPosition = m_currentPosition;
                    cachedTransform.position = currentPosition;
                }
            }
        }

        /// <summary>
        /// 던졌던 무기 타격 처리
        /// </summary>
        public void HitThrowWeapon(BattleUnit targetUnit = null)
        {
            // Leaving Throw first stops further movement and blocks a second hit from either the
            // trigger or the distance check.
            m_currentState = BulletState.Hit;
            // An end animation delays hiding, and with it the end callback, until the animation
            // finishes.
            if (spineAnimationManager.AvailableAnimtion("end"))
            {
                spineAnimationManager.CrossFadeAuto("end", false, 1.0f, 0);
                spineAnimationManager.EndEventTrigger = () =>
                {
                    HideBullet();
                    spineAnimationManager.EndEventTrigger = null;
                };
            }
            else
            {
                HideBullet();
            }
        }

        public void OnTriggerEnter2D(Collider2D other)
        {
            // Contact counts only during Throw and only with the collider whose owner is this
            // bullet's target, so passing other units has no effect.
            if (m_currentState == BulletState.Throw)
            {
                TObjectColliderChecker colliderChecker = other.GetComponent<TObjectColliderChecker>();
                if (colliderChecker != null && targetUnit == colliderChecker.Owner)
                {
                    HitThrowWeapon(targetUnit);
                }
            }
        }
    }
}

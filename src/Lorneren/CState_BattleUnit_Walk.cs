/*
 * Drives a battle unit's walk: toward an attack spot when it has an action to perform, otherwise
 * back to its formation spot. OnEnter reads the goal from the incoming FSM message and sets a
 * minimum state duration. OnUpdate moves the unit each frame and waits until the goal is reached
 * and the timer has run out, then OnEnd sends the next input (skill, attack or idle) to the
 * owner's FSM. _MoveComplete is called from all three and rewrites goal, speed and direction flag
 * on each call, so the target can change mid-walk.
 */
using UnityEngine;

namespace Lorneren
{
    // State
    public class CState_BattleUnit_Walk : CState_BattleUnit_Base
    {
        /// <summary>
        /// Payload carried in the FSM message param when entering this state; OnEnter unboxes it,
        /// so a message whose param is of another type throws InvalidCastException.
        /// </summary>
        public struct WalkInfo
        {
            public Vector3      movePosition;
            public float        moveSpeed;
        };

        /// <summary>
        /// Current goal and speed; starts from the message but is overwritten by _MoveComplete
        /// whenever the stage status is one of the four it checks.
        /// </summary>
        private WalkInfo m_warkInfo;
        /// <summary>
        /// RealTime.time of the last run effect, used to play it at most once per second.
        /// </summary>
        private float runEffectShowTime;
        /// <summary>
        /// True while heading to the attack spot, false while returning to formation; decides
        /// whether isMoving is cleared on arrival.
        /// </summary>
        private bool m_frontMove;

        public CState_BattleUnit_Walk()
        {
        }

        /// <summary>
        /// Runs every frame once the step is end. On arrival it hands off to skill or attack when
        /// an action with a target is ready, otherwise to idle. If not yet arrived: in Battle or
        /// PVPBattle it goes idle; in other statuses it keeps showing the run effect each frame,
        /// and for statuses outside the four _MoveComplete checks, arrival is never reported while
        /// that status lasts.
        /// </summary>
        public override void OnEnd()
        {
            m_stateTimer += Time.deltaTime * m_warkInfo.moveSpeed;

            if (_MoveComplete())
            {
                if (ownerUnit.AvailableAction && ownerUnit.targetUnit != null)
                {
                    if (ownerUnit.currentAction.skill != null)
                        CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_SKILL);
                    else
                        CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_ATTACK);
                }
                else
                {
                    // A unit whose last goal was the attack spot stays flagged as moving even when
                    // it goes idle here.
                    if (!m_frontMove)
                        ownerUnit.isMoving = false;

                    CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_IDLE);
                }
            }
            else
            {
                if (BattleStage.Instance.currentStatus == BattleStage.Status.Battle || BattleStage.Instance.currentStatus == BattleStage.Status.PVPBattle)
                    CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_IDLE);
                else
                    ShowRunEffect();
            }
        }

        /// <summary>
        /// In Battle or PVPBattle it picks the minimum duration from whether the walk is forward or
        /// a return and whether the action is a skill, faces the goal and starts the walk or fly
        /// loop. In other statuses it jumps straight to the end step and calls OnEnd at once.
        /// </summary>
        public override void OnEnter()
        {
            if(!BattleStage.Instance.isPVPStage)
            {
                m_warkInfo = (WalkInfo)ownerFSM.ownerObject.currFSMMsg.m_param;
    
                // When walking is available, _StateEndCheck below runs _MoveComplete, which
                // replaces the goal just read from the message and sets m_frontMove.
                if (BattleStage.Instance.currentStatus == BattleStage.Status.Battle || BattleStage.Instance.currentStatus == BattleStage.Status.PVPBattle)
                {
                    if (!_StateEndCheck())
                    {
                        // 그냥 이동.
                        if (ownerUnit.AvailableAction && ownerUnit.targetUnit != null)
                        {
                            if (ownerUnit.currentAction.skill != null)//스킬일 경우
                            {
                                m_stateTimer = 0f;
                                // The minimum time shrinks as WalkSpeedScale grows: a scale of 2
                                // halves SkillWalkTime. The same rule holds for the other three
                                // durations below.
                                m_stateTime = DDVariable.SkillWalkTime / BattleStage.Instance.WalkSpeedScale;
                            }
                            else//일반 공격
                            {
                                m_stateTimer = 0f;
                                m_stateTime = DDVariable.WalkTime / BattleStage.Instance.WalkSpeedScale;
                            }
                            m_frontMove = true;
                        }
                        else
                        {
                            if (ownerUnit.currentAction.skill != null)//스킬일 경우
                            {
                                m_stateTimer = 0f;
                                m_stateTime = DDVariable.SkillComebackTime / BattleStage.Instance.WalkSpeedScale;
                            }
                            else//일반 공격
                            {
                                m_stateTimer = 0f;
                                m_stateTime = DDVariable.ComebackTime / BattleStage.Instance.WalkSpeedScale;
                            }

                            m_frontMove = false;
                        }

                        // OnUpdate takes over from the next Update call and advances the timer
                        // toward m_stateTime.
                        stateStepID = STATE_STEP.STATE_STEP_UPDATE;

                        // Facing follows the sign of the x gap; an equal x falls back to the
                        // unit's default facing.
                        if (m_warkInfo.movePosition.x < ownerUnit.cachedTransform.position.x)
                            ownerUnit.currentMoveDir = TObject.MoveDir.Left;
                        else if(m_warkInfo.movePosition.x > ownerUnit.cachedTransform.position.x)
                            ownerUnit.currentMoveDir = TObject.MoveDir.Right;
                        else
                            ownerUnit.SetDefaultMoveDir();

                        ownerUnit.isMoving = true;

                        if (ownerUnit.isFlying)
                            ownerUnit.animator.PlayAnimation(BattleUnitAnimationType.fly, true, m_warkInfo.moveSpeed);
                        else
                            ownerUnit.animator.PlayAnimation(BattleUnitAnimationType.walk, true, m_warkInfo.moveSpeed);
                    }
                    else
                    {
                        // 이미 막 도착했으니, 
                        stateStepID = STATE_STEP.STATE_STEP_UPDATE;

                        // Timers are not reset on this path, so the end-step decision compares
                        // whatever m_stateTimer and m_stateTime already hold. m_frontMove is the
                        // value _MoveComplete just set, unless walking is unavailable, in which
                        // case it is left from before.
                        if (m_frontMove)
                            ownerUnit.isMoving = true;
                    }
                }
                else
                {
                    // Timer equals its limit, so the duration is already used up; the unit faces
                    // default and plays walk or fly while OnEnd repeats each frame.
                    m_stateTimer = DDVariable.WalkTime;
                    m_stateTime = DDVariable.WalkTime;
                    ownerUnit.SetDefaultMoveDir();

                    if (ownerUnit.isFlying)
                        ownerUnit.animator.PlayAnimation(BattleUnitAnimationType.fly, true, m_warkInfo.moveSpeed);
                    else
                        ownerUnit.animator.PlayAnimation(BattleUnitAnimationType.walk, true, m_warkInfo.moveSpeed);

                    stateStepID = STATE_STEP.STATE_STEP_END;

                    OnEnd();
                }
            }
            else
            {
                // PVP entry runs the same steps as the branch above; the PVP differences lie in
                // OnUpdate, _MoveComplete and Transition.
                m_warkInfo = (WalkInfo)ownerFSM.ownerObject.currFSMMsg.m_param;

                if (BattleStage.Instance.currentStatus == BattleStage.Status.Battle || BattleStage.Instance.currentStatus == BattleStage.Status.PVPBattle)
                {
                    if (!_StateEndCheck())
                    {
                        // 그냥 이동.
                        if (ownerUnit.AvailableAction && ownerUnit.targetUnit != null)
                        {
                            if (ownerUnit.currentAction.skill != null)//스킬일 경우
                            {
                                m_stateTimer = 0f;
                                m_stateTime = DDVariable.SkillWalkTime / BattleStage.Instance.WalkSpeedScale;
                            }
                            else//일반 공격
                            {
                                m_stateTimer = 0f;
                                m_stateTime = DDVariable.WalkTime / BattleStage.Instance.WalkSpeedScale;
                            }
                            m_frontMove = true;
                        }
                        else
                        {
                            if (ownerUnit.currentAction.skill != null)//스킬일 경우
                            {
                                m_stateTimer = 0f;
                                m_stateTime = DDVariable.SkillComebackTime / BattleStage.Instance.WalkSpeedScale;
                            }
                            else//일반 공격
                            {
                                m_stateTimer = 0f;
                                m_stateTime = DDVariable.ComebackTime / BattleStage.Instance.WalkSpeedScale;
                            }

                            m_frontMove = false;
                        }

                        stateStepID = STATE_STEP.STATE_STEP_UPDATE;

                        if (m_warkInfo.movePosition.x < ownerUnit.cachedTransform.position.x)
                            ownerUnit.currentMoveDir = TObject.MoveDir.Left;
                        else if(m_warkInfo.movePosition.x > ownerUnit.cachedTransform.position.x)
                            ownerUnit.currentMoveDir = TObject.MoveDir.Right;
                        else
                            ownerUnit.SetDefaultMoveDir();

                        ownerUnit.isMoving = true;

                        if (ownerUnit.isFlying)
                            ownerUnit.animator.PlayAnimation(BattleUnitAnimationType.fly, true, m_warkInfo.moveSpeed);
                        else
                            ownerUnit.animator.PlayAnimation(BattleUnitAnimationType.walk, true, m_warkInfo.moveSpeed);
                    }
                    else
                    {
                        // 이미 막 도착했으니, 
                        stateStepID = STATE_STEP.STATE_STEP_UPDATE;

                        if (m_frontMove)
                            ownerUnit.isMoving = true;
                    }
                }
                else
                {
                    m_stateTimer = DDVariable.WalkTime;
                    m_stateTime = DDVariable.WalkTime;
                    ownerUnit.SetDefaultMoveDir();

                    if (ownerUnit.isFlying)
                        ownerUnit.animator.PlayAnimation(BattleUnitAnimationType.fly, true, m_warkInfo.moveSpeed);
                    else
                        ownerUnit.animator.PlayAnimation(BattleUnitAnimationType.walk, true, m_warkInfo.moveSpeed);

                    stateStepID = STATE_STEP.STATE_STEP_END;

                    OnEnd();
                }
            }
        }

        /// <summary>
        /// Each frame while an action is possible: walk toward the goal until _StateEndCheck
        /// reports arrival, wait in idle or fly until m_stateTimer reaches m_stateTime, then switch
        /// to end and call OnEnd in the same frame. While isUnableAction is true nothing runs and
        /// the timer is frozen.
        /// </summary>
        public override void OnUpdate()
        {
            if (!BattleStage.Instance.isPVPStage)
            {
                if(BattleStage.Instance.currentStatus == BattleStage.Status.Battle || BattleStage.Instance.currentStatus == BattleStage.Status.PVPBattle)
                {
                    if (!ownerUnit.isUnableAction)
                    {
                        // The timer runs faster for quicker units: with battleUnitData.moveSpeed 2
                        // and m_stateTime 1, the wait ends after about 0.5 seconds. The PVP branch
                        // uses plain Time.deltaTime instead.
                        m_stateTimer += Time.deltaTime * ownerUnit.battleUnitData.moveSpeed;

                        if (!_StateEndCheck())
                        {
                            if (m_warkInfo.movePosition.x < ownerUnit.cachedTransform.position.x)
                                ownerUnit.currentMoveDir = TObject.MoveDir.Left;
                            else if(m_warkInfo.movePosition.x > ownerUnit.cachedTransform.position.x)
                                ownerUnit.currentMoveDir = TObject.MoveDir.Right;
                            else
                                ownerUnit.SetDefaultMoveDir();

                            // Run effect only while more than 0.4 units from the goal;
                            // ShowRunEffect throttles it further.
                            if (Vector3.Distance(m_warkInfo.movePosition, ownerUnit.cachedTransform.position) > 0.4f)
                                ShowRunEffect();

                            // An animation is restarted only when a different one is playing, so
                            // the loop is not reset every frame.
                            if (ownerUnit.isFlying)
                            {
                                if (ownerUnit.animator.currentAnimationType != BattleUnitAnimationType.fly)
                                {
                                    ownerUnit.animator.PlayAnimation(BattleUnitAnimationType.fly, true, m_warkInfo.moveSpeed);
                                }
                            }
                            else
                            {
                                if (ownerUnit.animator.currentAnimationType != BattleUnitAnimationType.walk)
                                {
                                    ownerUnit.animator.PlayAnimation(BattleUnitAnimationType.walk, true, m_warkInfo.moveSpeed);
                                }
                            }

                            // Move receives the goal that _StateEndCheck may have just replaced.
                            ownerUnit.Move(m_warkInfo.movePosition, m_warkInfo.moveSpeed);
                        }
                        else if (m_stateTimer < m_stateTime)
                        {
                            // Arrived early: a unit returning to formation turns to its default
                            // facing while the timer runs out; one at the attack spot keeps its
                            // current facing.
                            if (!ownerUnit.AvailableAction || ownerUnit.targetUnit == null)
                                ownerUnit.SetDefaultMoveDir();

                            if (ownerUnit.isFlying)
                            {
                                if (ownerUnit.animator.currentAnimationType != BattleUnitAnimationType.fly)
                                    ownerUnit.animator.PlayAnimation(BattleUnitAnimationType.fly, true, 1f);
                            }
                            else
                            {
                                // Ground units idle while waiting; flying units keep the fly loop,
                                // both at speed 1.
                                if (ownerUnit.animator.currentAnimationType != BattleUnitAnimationType.idle)
                                    ownerUnit.animator.PlayAnimation(BattleUnitAnimationType.idle, true, 1f);
                            }
                        }
                        else
                        {
                            stateStepID = STATE_STEP.STATE_STEP_END;
                            // Called directly so the hand-off happens this frame instead of on the
                            // next Update.
                            OnEnd();
                        }
                    }
                }
            }
            else
            {
                if (BattleStage.Instance.currentStatus == BattleStage.Status.Battle || BattleStage.Instance.currentStatus == BattleStage.Status.PVPBattle)
                {
                    if (!ownerUnit.isUnableAction)
                    {
                        // PVP timing ignores the unit's own move speed, and this branch does not
                        // force the walk or fly animation while moving.
                        m_stateTimer += Time.deltaTime;

                        if (!_StateEndCheck())
                        {
                            if (m_warkInfo.movePosition.x < ownerUnit.cachedTransform.position.x)
                                ownerUnit.currentMoveDir = TObject.MoveDir.Left;
                            else if(m_warkInfo.movePosition.x > ownerUnit.cachedTransform.position.x)
                                ownerUnit.currentMoveDir = TObject.MoveDir.Right;
                            else
                                ownerUnit.SetDefaultMoveDir();

                            if (Vector3.Distance(m_warkInfo.movePosition, ownerUnit.cachedTransform.position) > 0.4f)
                                ShowRunEffect();

                            ownerUnit.Move(m_warkInfo.movePosition, m_warkInfo.moveSpeed);
                        }
                        else if (m_stateTimer < m_stateTime)
                        {
                            if (!ownerUnit.AvailableAction || ownerUnit.targetUnit == null)
                                ownerUnit.SetDefaultMoveDir();

                            if (ownerUnit.isFlying)
                            {
                                if (ownerUnit.animator.currentAnimationType != BattleUnitAnimationType.fly)
                                    ownerUnit.animator.PlayAnimation(BattleUnitAnimationType.fly, true, 1f);
                            }
                            else
                            {
                                if (ownerUnit.animator.currentAnimationType != BattleUnitAnimationType.idle)
                                    ownerUnit.animator.PlayAnimation(BattleUnitAnimationType.idle, true, 1f);
                            }
                        }
                        else
                        {
                            stateStepID = STATE_STEP.STATE_STEP_END;
                            OnEnd();
                        }
                    }
                }
                else if(BattleStage.Instance.currentStatus == BattleStage.Status.PVPReady ||BattleStage.Instance.currentStatus == BattleStage.Status.BattleEnd)
                {
                    // Ready and battle-end statuses end the walk immediately; in any other status
                    // nothing happens.
                    stateStepID = STATE_STEP.STATE_STEP_END;
                    OnEnd();
                }
            }
        }

        /// <summary>
        /// Ground units only, at most once per second: with the last effect at time 10.0, calls
        /// until after 11.0 do nothing.
        /// </summary>
        public void ShowRunEffect()
        {
            if (!ownerUnit.isFlying && runEffectShowTime + 1f < RealTime.time)
            {
                ownerUnit.PlayRunEffect();
                runEffectShowTime = RealTime.time;
            }
        }

        /// <summary>
        /// Registers this class as the handler for FSM_STATE_ID_MOVE.
        /// </summary>
        public override void SetStateID()
        {
            stateID = FSM_STATE.FSM_STATE_ID_MOVE;
        }

        // Transition
        public override bool Transition(CFSMMsg FSMMsg, out FSM_STATE nNextStateID)
        {
            // IDLE is only the default for the out parameter; unlisted inputs return false.
            nNextStateID = FSM_STATE.FSM_STATE_ID_IDLE;
            var inputID = FSMMsg.m_nInputID;
            bool bTransition = false;

            switch (inputID)
            {
                case FSM_INPUT.FSM_INPUT_ID_IDLE:
                    nNextStateID = FSM_STATE.FSM_STATE_ID_IDLE;
                    bTransition = true;
                    break;
                // In PVP a hit interrupts the walk only when the unit is dead; otherwise the hit
                // input is refused and the walk continues.
                case FSM_INPUT.FSM_INPUT_ID_HIT:
                    if (!BattleStage.Instance.isPVPStage)
                    {
                        nNextStateID = FSM_STATE.FSM_STATE_ID_HIT;
                        bTransition = true;
                    }
                    else
                    {
                        if(ownerUnit.isDie)
                        {
                            nNextStateID = FSM_STATE.FSM_STATE_ID_HIT;
                            bTransition = true;
                        }
                    }
                    break;
                case FSM_INPUT.FSM_INPUT_ID_ATTACK:
                    nNextStateID = FSM_STATE.FSM_STATE_ID_ATTACK;
                    bTransition = true;
                    break;
                case FSM_INPUT.FSM_INPUT_ID_SKILL:
                    nNextStateID = FSM_STATE.FSM_STATE_ID_SKILL;
                    bTransition = true;
                    break;
                // A move input maps back to this same state's ID.
                case FSM_INPUT.FSM_INPUT_ID_MOVE:
                    nNextStateID = FSM_STATE.FSM_STATE_ID_MOVE;
                    bTransition = true;
                    break;
                case FSM_INPUT.FSM_INPUT_ID_DIE:
                    nNextStateID = FSM_STATE.FSM_STATE_ID_DIE;
                    bTransition = true;
                    break;
                case FSM_INPUT.FSM_INPUT_ID_HIDE:
                    nNextStateID = FSM_STATE.FSM_STATE_ID_HIDE;
                    bTransition = true;
                    break;
                case FSM_INPUT.FSM_INPUT_ID_FLYSTART:
                    nNextStateID = FSM_STATE.FSM_STATE_ID_FLYSTART;
                    bTransition = true;
                    break;
                case FSM_INPUT.FSM_INPUT_ID_FLYEND:
                    nNextStateID = FSM_STATE.FSM_STATE_ID_FLYEND;
                    bTransition = true;
                    break;
                case FSM_INPUT.FSM_INPUT_ID_TIRED:
                    nNextStateID = FSM_STATE.FSM_STATE_ID_TIRED;
                    bTransition = true;
                    break;
                case FSM_INPUT.FSM_INPUT_ID_STUN:
                    nNextStateID = FSM_STATE.FSM_STATE_ID_STUN;
                    bTransition = true;
                    break;
            }

            return bTransition;
        }

        /// <summary>
        /// True when the unit may not walk at all, without calling _MoveComplete, or when
        /// _MoveComplete reports arrival; only the second path updates the goal.
        /// </summary>
        private bool _StateEndCheck()
        {
            if (!ownerUnit.AvailableWalk)
                return true;

            if (_MoveComplete())
                return true;

            return false;
        }

        /// <summary>
        /// Besides answering, it mutates shared state: refreshes the action target, then sets
        /// m_warkInfo, m_frontMove and the animator speed for the chosen goal. Because OnEnter,
        /// OnUpdate and OnEnd all call it, the goal is recomputed every frame.
        /// </summary>
        private bool _MoveComplete()
        {
            if(!BattleStage.Instance.isPVPStage)
            {
                // In any other status there is no goal check and no side effect, and the answer is
                // false.
                if (BattleStage.Instance.currentStatus != BattleStage.Status.Battle && BattleStage.Instance.currentStatus != BattleStage.Status.PVPBattle && BattleStage.Instance.currentStatus != BattleStage.Status.PVPReady && BattleStage.Instance.currentStatus != BattleStage.Status.BattleEnd)
                {
                    return false;
                }

                // Starts false so the formation case goes straight to the distance test below.
                bool complete = false;

                // 귀환중 적을 공격하는 상황.

                ownerUnit.CheckActionTarget();

                // The goal is picked on every call: with a target and an action started it is
                // the attack spot, otherwise formation. The target can therefore switch mid-walk.
                if (ownerUnit.targetUnit != null && ownerUnit.currentAction.progress == BattleAction.Progress.Start)
                {
                    // 공격 당하고 있고, 타겟이 존재한다면
                    m_warkInfo.movePosition = ownerUnit.attackPosition;
                    m_warkInfo.moveSpeed    = DDVariable.ActionWalkSpeed;
                    m_frontMove             = true;

                    ownerUnit.animator.SetAnimationSpeed(m_warkInfo.moveSpeed);

                    // The attack spot counts as reached once the unit is at or past it along x;
                    // the player camp advances toward +x, any other camp toward −x.
                    if (ownerUnit.currentCamp == TObject.CampType.Player)
                        complete = ownerUnit.cachedTransform.position.x >= ownerUnit.attackPosition.x;
                    else
                        complete = ownerUnit.cachedTransform.position.x <= ownerUnit.attackPosition.x;
                }
                else
                {
                    // Returning has no x-side test; arrival rests only on the distance check.
                    m_warkInfo.movePosition = ownerUnit.formationPosition;
                    m_warkInfo.moveSpeed    = DDVariable.ComeBackSpeed;
                    m_frontMove             = false;

                    ownerUnit.animator.SetAnimationSpeed(m_warkInfo.moveSpeed);
                }

                if (!complete)
                {
                    // Before measuring, the goal's z is replaced with the unit's y, and the
                    // distance must be under 0.01. Example: goal (3, 0, 9), unit at (3, 0, 0):
                    // goal becomes (3, 0, 0), distance 0, so arrival.
                    m_warkInfo.movePosition.z = ownerUnit.cachedTransform.position.y;
                    complete = Vector3.Distance(m_warkInfo.movePosition, ownerUnit.cachedTransform.position) < 0.01f;
                }

                return complete;
            }
            else
            {
                if (BattleStage.Instance.currentStatus != BattleStage.Status.Battle && BattleStage.Instance.currentStatus != BattleStage.Status.PVPBattle && BattleStage.Instance.currentStatus != BattleStage.Status.PVPReady && BattleStage.Instance.currentStatus != BattleStage.Status.BattleEnd)
                {
                    return false;
                }

                bool complete = false;

                // 귀환중 적을 공격하는 상황.

                ownerUnit.CheckActionTarget();

                // Unlike the non-PVP branch, a started action alone selects the attack spot, even
                // with no target unit.
                if (ownerUnit.currentAction.progress == BattleAction.Progress.Start)
                {
                    m_warkInfo.movePosition = ownerUnit.attackPosition;
                    m_warkInfo.moveSpeed = DDVariable.ActionWalkSpeed;
                    ownerUnit.animator.SetAnimationSpeed(m_warkInfo.moveSpeed);
                    m_frontMove = true;

                    if (ownerUnit.currentCamp == TObject.CampType.Player)
                        complete = ownerUnit.cachedTransform.position.x >= ownerUnit.attackPosition.x;
                    else
                        complete = ownerUnit.cachedTransform.position.x <= ownerUnit.attackPosition.x;
                }
                else
                {
                    m_warkInfo.movePosition = ownerUnit.formationPosition;
                    m_warkInfo.moveSpeed = DDVariable.ComeBackSpeed;
                    ownerUnit.animator.SetAnimationSpeed(m_warkInfo.moveSpeed);
                    m_frontMove = false;
                }

                if (!complete)
                {
                    m_warkInfo.movePosition.z = ownerUnit.cachedTransform.position.y;
                    complete = Vector3.Distance(m_warkInfo.movePosition, ownerUnit.cachedTransform.position) < 0.01f;
                }

                return complete;
            }
        }
    }
}

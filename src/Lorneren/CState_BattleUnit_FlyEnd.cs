/*
 * Lands a flying unit. If it is flying, it plays fly_end once with a looping idle queued behind
 * it, and the Complete callback marks the step as END. A unit that is not flying, or an animation
 * that fails to start, ends the state at once. Any exit runs _StateEnd, which unhooks the callback
 * and calls the unit's FlyEnd, and OnEnd then queues an IDLE input.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

namespace Lorneren
{
	/// <summary>
	/// Battle unit FlyEnd State
	/// </summary>
	public class CState_BattleUnit_FlyEnd : CState_BattleUnit_Base
    {
        /// <summary>
        /// Entry of the fly_end animation, kept so its Complete handler can be removed.
        /// </summary>
        public TrackEntry track;

        public CState_BattleUnit_FlyEnd() : base()
        {
        }

        public override void OnEnd()
        {
            _StateEnd();
            CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_IDLE, 0f);
        }

        public override void OnEnter()
        {
            m_stateTimer = 0f;
            m_stateTime = ownerFSM.ownerObject.currFSMMsg.m_stateTotalTime;

            // _StateEndCheck is true when the unit is not flying, so landing a grounded unit goes
            // straight to OnEnd.
            if (!_StateEndCheck())
            {
                stateStepID = STATE_STEP.STATE_STEP_UPDATE;
                
                //유닛 이동 방향 설정
                ownerUnit.SetDefaultMoveDir();

                track = null;

                track = ownerUnit.animator.PlayAnimation(BattleUnitAnimationType.fly_end, false);

                if (track != null)
                {
                    // Idle is queued only when fly_end has started, so the unit loops idle after
                    // landing.
                    ownerUnit.animator.AddAnimation(BattleUnitAnimationType.idle, true);
                    track.Complete += Track_Complete;
                }
                else
                {
                    stateStepID = STATE_STEP.STATE_STEP_END;
                    OnEnd();
                }
            }
            else
            {
                stateStepID = STATE_STEP.STATE_STEP_END;
                OnEnd();
            }
        }

        private void Track_Complete(TrackEntry trackEntry)
        {
            stateStepID = STATE_STEP.STATE_STEP_END;
        }

        public override void OnUpdate()
		{
		}

		public override void SetStateID()
		{
			stateID = FSM_STATE.FSM_STATE_ID_FLYEND;
		}

		public override bool Transition( CFSMMsg FSMMsg, out FSM_STATE nNextStateID )
		{
			// Preset so the out value is assigned even when no transition happens.
			nNextStateID = FSM_STATE.FSM_STATE_ID_IDLE;
			FSM_INPUT nInputID = FSMMsg.m_nInputID;

			bool boTrans = false;

			// Only IDLE, HIT while dead, MOVE, DIE, HIDE, FLYSTART and FLYEND leave this state;
			// ATTACK, SKILL, TIRED, STUN and other inputs return false.
			switch (nInputID)
			{
				case FSM_INPUT.FSM_INPUT_ID_IDLE:
					{
						nNextStateID = FSM_STATE.FSM_STATE_ID_IDLE;
						boTrans = true;
					}
					break;

				case FSM_INPUT.FSM_INPUT_ID_HIT:
					{
						if (ownerUnit.isDie == true)
						{
							nNextStateID = FSM_STATE.FSM_STATE_ID_HIT;
							boTrans = true;
						}
					}
					break;

				case FSM_INPUT.FSM_INPUT_ID_MOVE:
					{
						nNextStateID = FSM_STATE.FSM_STATE_ID_MOVE;
						boTrans = true;
					}
					break;

				case FSM_INPUT.FSM_INPUT_ID_DIE:
					{
						nNextStateID = FSM_STATE.FSM_STATE_ID_DIE;
						boTrans = true;
					}
					break;

				case FSM_INPUT.FSM_INPUT_ID_HIDE:
					{
						nNextStateID = FSM_STATE.FSM_STATE_ID_HIDE;
						boTrans = true;
					}
					break;

				case FSM_INPUT.FSM_INPUT_ID_FLYSTART:
					{
						nNextStateID = FSM_STATE.FSM_STATE_ID_FLYSTART;
						boTrans = true;
					}
					break;
				case FSM_INPUT.FSM_INPUT_ID_FLYEND:
					{
						nNextStateID = FSM_STATE.FSM_STATE_ID_FLYEND;
						boTrans = true;
					}
					break;

				default:
					break;
			}

			if (boTrans == true)
			{
				_StateEnd();
			}

			return boTrans;
		}

        private bool _StateEndCheck()
        {
            return !ownerUnit.isFlying;
        }

        private void _StateEnd()
        {
            if (track != null)
            {
                track.Complete -= Track_Complete;
                track = null;
            }

            // Called on every exit, including the immediate end for a unit that was not flying.
            ownerUnit.FlyEnd();
        }
    }
}

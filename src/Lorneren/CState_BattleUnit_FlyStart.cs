/*
 * Takes a unit into the air. It plays fly_start once, calls the unit's FlyStart and queues a
 * looping fly animation, and the Complete callback marks the step as END. If the unit has no
 * fly_start animation, or playback returns null, the current action's remainFlyCount is zeroed and
 * the state ends at once. A unit that is already flying also ends at once. OnEnd unhooks the
 * callback and queues an IDLE input.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

namespace Lorneren
{
	/// <summary>
	/// Battle unit FlyStart State
	/// </summary>
	public class CState_BattleUnit_FlyStart : CState_BattleUnit_Base
    {
        /// <summary>
        /// Entry of the fly_start animation, kept so its Complete handler can be removed.
        /// </summary>
        public TrackEntry track;

        public CState_BattleUnit_FlyStart() : base()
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

            if (!_StateEndCheck())
            {
                stateStepID = STATE_STEP.STATE_STEP_UPDATE;
                track = null;
                track = ownerUnit.animator.PlayAnimation(BattleUnitAnimationType.fly_start, false);
                // Move direction, FlyStart and the looping fly animation are applied only after
                // fly_start has actually started.
                if (track != null)
                {
                    ownerUnit.SetDefaultMoveDir();
                    ownerUnit.FlyStart();

                    ownerUnit.animator.AddAnimation(BattleUnitAnimationType.fly, true);
                    
                    track.Complete += Track_Complete;
                }
                else
                {
                    // This is the same reset that _StateEndCheck does when the animation is
                    // missing.
                    ownerUnit.currentAction.remainFlyCount = 0;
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
			stateID = FSM_STATE.FSM_STATE_ID_FLYSTART;
		}

		public override bool Transition( CFSMMsg FSMMsg, out FSM_STATE nNextStateID )
		{
			nNextStateID = FSM_STATE.FSM_STATE_ID_IDLE;
			FSM_INPUT nInputID = FSMMsg.m_nInputID;

			bool boTrans = false;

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
            // Checked first, so a missing fly_start animation ends the state and zeroes
            // remainFlyCount even for a unit that is not flying.
            if(ownerUnit.animator.FindAnimation(BattleUnitAnimationType.fly_start) == null)
            {
                ownerUnit.currentAction.remainFlyCount = 0;
                return true;
            }
            // Otherwise the state ends at once only when the unit is already flying.
            return ownerUnit.isFlying;
        }

        /// <summary>
        /// Unlike the FlyEnd state, leaving here only unhooks the callback and calls nothing on the
        /// unit.
        /// </summary>
        private void _StateEnd()
        {
            if (track != null)
            {
                track.Complete -= Track_Complete;
                track = null;
            }
        }
    }
}

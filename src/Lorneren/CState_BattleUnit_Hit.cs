/*
 * Plays the hit reaction once and, when it completes, marks the step as END so that OnEnd picks
 * the follow-up input. Unlike the attack and fly states, its Transition accepts attack, skill and
 * a further hit, and it runs no cleanup on exit.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

namespace Lorneren
{
	/// <summary>
	/// Battle unit Hit State
	/// </summary>
	public class CState_BattleUnit_Hit : CState_BattleUnit_Base
    {
        public CState_BattleUnit_Hit() : base()
        {
        }

        public override void OnEnd()
        {
            // Checked in order: a dead unit goes to HIDE, a stunned unit that is not flying goes
            // to STUN, and any other unit returns to IDLE; a unit that is both dead and stunned
            // goes to HIDE because death is tested first.
            if(ownerUnit.isDie)
            {
                CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_HIDE, 0f);
            }
            else if(ownerUnit.isStun && !ownerUnit.isFlying)
            {
                CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_STUN, 0f);
            }
            else
            {
                CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_IDLE, 0f);
            }
        }

        public override void OnEnter()
        {
            m_stateTimer = 0f;
            // Total time comes from the owner's current FSM message, as in the attack and fly
            // states.
            m_stateTime = ownerFSM.ownerObject.currFSMMsg.m_stateTotalTime;

            stateStepID = STATE_STEP.STATE_STEP_UPDATE;

            // Plays hit once at default speed; Track_Complete sets the step to END when it
            // finishes.
            var track = ownerUnit.animator.PlayAnimation(BattleUnitAnimationType.hit, false);
            track.Complete += Track_Complete;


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
			stateID = FSM_STATE.FSM_STATE_ID_HIT;
		}

		public override bool Transition( CFSMMsg FSMMsg, out FSM_STATE nNextStateID )
		{
			// Preset so the out value is assigned even when no transition happens.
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

				// A new HIT is accepted while already in Hit, so ProcessFSMMsg calls Init on this
				// same state again.
				case FSM_INPUT.FSM_INPUT_ID_HIT:
					{
                        nNextStateID = FSM_STATE.FSM_STATE_ID_HIT;
                        boTrans = true;
					}
					break;

                // ATTACK and SKILL are accepted here, while the Attack and fly states ignore them.
                case FSM_INPUT.FSM_INPUT_ID_ATTACK:
                    {
                        nNextStateID = FSM_STATE.FSM_STATE_ID_ATTACK;
                        boTrans = true;
                    }
                    break;

                case FSM_INPUT.FSM_INPUT_ID_SKILL:
                    {
                        nNextStateID = FSM_STATE.FSM_STATE_ID_SKILL;
                        boTrans = true;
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

                case FSM_INPUT.FSM_INPUT_ID_TIRED:
                    {
                        nNextStateID = FSM_STATE.FSM_STATE_ID_TIRED;
                        boTrans = true;
                    }
                    break;

                case FSM_INPUT.FSM_INPUT_ID_STUN:
                    {
                        nNextStateID = FSM_STATE.FSM_STATE_ID_STUN;
                        boTrans = true;
                    }
                    break;

                default:
					break;
			}

			// Nothing is cleaned up on an accepted input; this state keeps no track field.
			return boTrans;
		}

		private bool _StateEndCheck()
		{
			return false;
		}
	}
}

/*
 * Runs a unit's basic attack. On entry it may show a random attack line, then plays the ground or
 * flying attack animation at the stage's attack speed. It also calls StartHitAction with the
 * current action's hit time, hit count and target units. The animation's End or Complete callback
 * marks the step as END, and OnEnd cleans up and queues an IDLE input. Any accepted input also
 * runs the cleanup, which stops the hits and, if the action has not finished, adds random fatigue
 * and ends the action.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

namespace Lorneren
{
	/// <summary>
	/// Battle unit Attack State
	/// </summary>
	public class CState_BattleUnit_Attack : CState_BattleUnit_Base
    {
        /// <summary>
        /// Entry of the current attack animation, held so its callbacks can be removed; null while
        /// none is hooked.
        /// </summary>
        public TrackEntry track;

        public CState_BattleUnit_Attack() : base()
        {
        }

        public override void OnEnd()
        {
            _StateEnd();
            // Queues an IDLE input with zero total time on the owner; when Transition accepts it,
            // _StateEnd runs a second time, by then with track null.
            CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_IDLE, 0f);
        }

        public override void OnEnter()
        {
			//연습모드
			if(!BattleStage.Instance.isPVPStage)
			{
				m_stateTimer = 0f;
				// Total state time comes from the owner's current FSM message.
				m_stateTime = ownerFSM.ownerObject.currFSMMsg.m_stateTotalTime;

				if (!_StateEndCheck())
				{
					stateStepID = STATE_STEP.STATE_STEP_UPDATE;

					//유닛 이동 방향 설정
					ownerUnit.SetDefaultMoveDir();

					// Cleared first so the null check below reflects only the animation started in
					// this entry.
					track = null;
					//임의로 대사표시하기
					if ( ownerUnit.unitData.AttackMessage != null && ownerUnit.unitData.AttackMessage.Count > 0 && Util.Rand( 0, 1 ) == 0 )
					{
						// A line is shown only if the list is non-empty and the roll gives 0; with
						// one entry, index 0 is used without a second roll.
						if ( ownerUnit.unitData.AttackMessage.Count > 1 )
							ownerUnit.ShowTextBox( ownerUnit.unitData.AttackMessage[Util.Rand( 0, ownerUnit.unitData.AttackMessage.Count - 1 )], 0.4f, true );
						else
							ownerUnit.ShowTextBox( ownerUnit.unitData.AttackMessage[0], 0.4f, true );
					}
					
					// Flying units use attack_fly; either animation plays once, scaled by the
					// stage's AttackSpeedScale.
					if (ownerUnit.isFlying)
						track = ownerUnit.animator.PlayAnimation( BattleUnitAnimationType.attack_fly, false, BattleStage.Instance.AttackSpeedScale );
					else
						track = ownerUnit.animator.PlayAnimation( BattleUnitAnimationType.attack, false, BattleStage.Instance.AttackSpeedScale );

					// The hits started here are stopped by StopHitAction in _StateEnd.
					ownerUnit.StartHitAction( ownerUnit.currentAction.hitTime , ownerUnit.currentAction.hitCount, ownerUnit.targetUnits );

					// End and Complete both set the step to END; if PlayAnimation returns null, no
					// callback is hooked and the step stays at UPDATE.
					if (track != null)
                    {
                        track.End += Track_End;
                        track.Complete += Track_Complete;
                    }
				}
				else
				{
					stateStepID = STATE_STEP.STATE_STEP_END;
					OnEnd();
				}
			}
			//PVP 모드
			else
			{
				m_stateTimer = 0f;
				m_stateTime = ownerFSM.ownerObject.currFSMMsg.m_stateTotalTime;

				if (!_StateEndCheck())
				{
					stateStepID = STATE_STEP.STATE_STEP_UPDATE;

					//유닛 이동 방향 설정
					ownerUnit.SetDefaultMoveDir();

					track = null;
					//임의로 대사표시하기
					if ( ownerUnit.unitData.AttackMessage != null && ownerUnit.unitData.AttackMessage.Count > 0 && Util.Rand( 0, 1 ) == 0 )
					{
						if ( ownerUnit.unitData.AttackMessage.Count > 1 )
							ownerUnit.ShowTextBox( ownerUnit.unitData.AttackMessage[Util.Rand( 0, ownerUnit.unitData.AttackMessage.Count - 1 )], 0.4f, true );
						else
							ownerUnit.ShowTextBox( ownerUnit.unitData.AttackMessage[0], 0.4f, true );
					}
					
					if (ownerUnit.isFlying)
						track = ownerUnit.animator.PlayAnimation( BattleUnitAnimationType.attack_fly, false, BattleStage.Instance.AttackSpeedScale );
					else
						track = ownerUnit.animator.PlayAnimation( BattleUnitAnimationType.attack, false, BattleStage.Instance.AttackSpeedScale );

					ownerUnit.StartHitAction( ownerUnit.currentAction.hitTime , ownerUnit.currentAction.hitCount, ownerUnit.targetUnits );

					if (track != null)
                    {
                        track.End += Track_End;
                        track.Complete += Track_Complete;
                    }
				}
				else
				{
					stateStepID = STATE_STEP.STATE_STEP_END;
					OnEnd();
				}

			}
        }

        private void Track_Complete(TrackEntry trackEntry)
        {
            stateStepID = STATE_STEP.STATE_STEP_END;
        }

        private void Track_Event(TrackEntry trackEntry, Spine.Event e)
        {
            switch(e.data.name)
            {
                case "hit":
                    {
                        ownerUnit.currentAction.hitCount = e.Int;
                        ownerUnit.currentAction.currentHit++;
                        if (ownerUnit.targetUnit != null)
                        {
							ownerUnit.currentAction.ApplyAction(ownerUnit.targetUnits);
                        }
                    }
                 
                    break;
            }
        }

        private void Track_End(TrackEntry trackEntry)
        {
            stateStepID = STATE_STEP.STATE_STEP_END;
        }

        public override void OnUpdate()
		{
		}

		public override void SetStateID()
		{
			stateID = FSM_STATE.FSM_STATE_ID_ATTACK;
		}

		public override bool Transition( CFSMMsg FSMMsg, out FSM_STATE nNextStateID )
		{
			// Preset so the out value is assigned even when no transition happens.
			nNextStateID = FSM_STATE.FSM_STATE_ID_IDLE;
			FSM_INPUT nInputID = FSMMsg.m_nInputID;

			bool boTrans = false;

			// ATTACK and SKILL inputs fall to default, so they do not interrupt a running attack.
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
						// A hit interrupts the attack only when the unit is dead; otherwise the
						// HIT input is ignored.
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

			if (boTrans == true)
			{
				// Every accepted input runs cleanup before ProcessFSMMsg switches state, even if
				// the target state turns out not to be registered.
				_StateEnd();
			}

			return boTrans;
		}

        private bool _StateEndCheck()
        {
            return false;
        }

        private void _StateEnd()
        {
            
            // Unhooks both callbacks so a finished entry can no longer change this state's step.
            if (track != null)
            {
                track.End -= Track_End;
                track.Complete -= Track_Complete;
                track = null;
            }

			ownerUnit.StopHitAction();
			// Fatigue, a random amount from Util.Rand(1, DDVariable.AttackFatigue), and ActionEnd
			// are applied only while the action's progress is not End.
			if(ownerUnit.currentAction.progress != BattleAction.Progress.End)
			{
				ownerUnit.IncreaseFatigue(Util.Rand(1, DDVariable.AttackFatigue));
				ownerUnit.ActionEnd();
			}
            
        }
    }
}

/*
 * Keeps a battle unit stunned. The unit plays the tired animation while isStun stays set. The
 * state ends when the stun clears or the stage leaves Battle/PVPBattle, and the end check runs
 * both on entry and every update. OnEnd sends IDLE during battle, and outside battle it sends a
 * move to the unit's current position.
 */
using UnityEngine;

namespace Lorneren
{
	/// <summary>
	/// Ä³¸¯ÅÍ Stun »óÅÂ ÇÔ¼öµé.
	/// </summary>
	public class CState_BattleUnit_Stun : CState_BattleUnit_Base 
	{
		public override void OnEnd()
		{
			// Outside battle the unit gets a move to its own position at ActionWalkSpeed rather
			// than idle. During battle, idle decides what comes next.
			CState_BattleUnit_Walk.WalkInfo walkInfo = new CState_BattleUnit_Walk.WalkInfo();

			if(BattleStage.Instance.currentStatus != BattleStage.Status.Battle && BattleStage.Instance.currentStatus != BattleStage.Status.PVPBattle)
			{
				walkInfo.movePosition = ownerUnit.cachedTransform.position;
				walkInfo.moveSpeed = DDVariable.ActionWalkSpeed;
				CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_MOVE, 0f, walkInfo);
			}
			else
			{
				CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_IDLE, 0f);
			}
		}

		public override void OnEnter()
		{			
			m_stateTimer = 0.0f;
			m_stateTime = ownerFSM.ownerObject.currFSMMsg.m_stateTotalTime;

			// A unit that is no longer stunned, or is outside battle, leaves at once without
			// playing the animation.
			if(_StateEndCheck())
			{
				stateStepID = STATE_STEP.STATE_STEP_END;
				OnEnd();
				return;
			}
			
			stateStepID = STATE_STEP.STATE_STEP_UPDATE;
			
			ownerUnit.SetDefaultMoveDir();
			
			// Stun reuses the looping tired animation.
			ownerUnit.animator.PlayAnimation(BattleUnitAnimationType.tired, true, 1.0f);
		}
		
		public override void OnUpdate()
		{
			if(_StateEndCheck())
			{
				stateStepID = STATE_STEP.STATE_STEP_END;
			}
		}
		
		public override void SetStateID()
		{
			stateID = FSM_STATE.FSM_STATE_ID_STUN;
		}
		
		/// <summary>
		/// TIRED and STUN are not handled, so a repeated stun input does not restart this state.
		/// All listed inputs are accepted.
		/// </summary>
		public override bool Transition(CFSMMsg FSMMsg, out FSM_STATE nNextStateID)
		{
			nNextStateID = FSM_STATE.FSM_STATE_ID_IDLE;
			
			FSM_INPUT inputID = FSMMsg.m_nInputID;
			
			bool stateChanged = false;
			
			switch(inputID)
			{
				case FSM_INPUT.FSM_INPUT_ID_IDLE:
					
					nNextStateID = FSM_STATE.FSM_STATE_ID_IDLE;
					stateChanged = true;
					
					break;
				
				case FSM_INPUT.FSM_INPUT_ID_HIT:
					
					nNextStateID = FSM_STATE.FSM_STATE_ID_HIT;
					stateChanged = true;
					
					break;
				
				case FSM_INPUT.FSM_INPUT_ID_ATTACK:
					
					nNextStateID = FSM_STATE.FSM_STATE_ID_ATTACK;
					stateChanged = true;
					
					break;
				
				case FSM_INPUT.FSM_INPUT_ID_SKILL:
					
					nNextStateID = FSM_STATE.FSM_STATE_ID_SKILL;
					stateChanged = true;
					
					break;
				
				case FSM_INPUT.FSM_INPUT_ID_MOVE:
					
					nNextStateID = FSM_STATE.FSM_STATE_ID_MOVE;
					stateChanged = true;
					
					break;
				
				case FSM_INPUT.FSM_INPUT_ID_DIE:
					
					nNextStateID = FSM_STATE.FSM_STATE_ID_DIE;
					stateChanged = true;
					
					break;
				
				case FSM_INPUT.FSM_INPUT_ID_HIDE:
					
					nNextStateID = FSM_STATE.FSM_STATE_ID_HIDE;
					stateChanged = true;
					
					break;

				case FSM_INPUT.FSM_INPUT_ID_FLYSTART:
					nNextStateID = FSM_STATE.FSM_STATE_ID_FLYSTART;
					stateChanged = true;
					break;

				case FSM_INPUT.FSM_INPUT_ID_FLYEND:
					nNextStateID = FSM_STATE.FSM_STATE_ID_FLYEND;
					stateChanged = true;
					break;
			}
			
			return stateChanged;
		}
			
		bool _StateEndCheck()
		{
			// Leaving battle status ends the stun before isStun is read.
			if(BattleStage.Instance.currentStatus != BattleStage.Status.Battle && BattleStage.Instance.currentStatus != BattleStage.Status.PVPBattle)
			{
				return true;
			}

			if(ownerUnit.isStun == false)
			{
				return true;
			}

			return false;
		}
	}
}

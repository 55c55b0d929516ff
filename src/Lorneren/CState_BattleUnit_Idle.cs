/*
 * Runs a battle unit's idle state in the unit's state machine and picks what the unit does next.
 * OnEnter either ends the state at once through _StateEndCheck or plays a looping fly or idle
 * animation. While it stays, OnUpdate fills the action gauge on non-PVP stages and marks the step
 * END once the check passes. OnEnd reads the tutorial flag, the PVP flag, the stage status and the
 * unit's flags, then sends one input through CFSM.SendFSMMessage. That input can be stun, tired,
 * fly start or end, a move, or idle again, and Transition maps it to the next state.
 */
using UnityEngine;

namespace Lorneren
{
	/// <summary>
	/// Ä³¸¯ÅÍ Idle »óÅÂ ÇÔ¼öµé.
	/// </summary>
	public class CState_BattleUnit_Idle : CState_BattleUnit_Base 
	{
		/// <summary>
		/// Has three near-parallel branches: tutorial, non-PVP and PVP. Outside Battle/PVPBattle
		/// they all behave alike. PVPReady and BattleEnd re-send IDLE, and any other status sends a
		/// move to the unit's own position. Inside battle the three differ in which checks they run
		/// and in what order.
		/// </summary>
		public override void OnEnd()
		{
			// The tutorial branch never calls ActionStart or CheckActionTarget and has no stun
			// check. During battle it sends a message only when the unit is tired. A rested unit
			// gets no input here.
			if(BattleStage.Instance.isOnTutorial)
			{
				CState_BattleUnit_Walk.WalkInfo walkInfo = new CState_BattleUnit_Walk.WalkInfo();

				if(BattleStage.Instance.currentStatus == BattleStage.Status.Battle || BattleStage.Instance.currentStatus == BattleStage.Status.PVPBattle)
				{
					if(ownerUnit.isTired)
					{	// ÇÇ·Î
						// A tired unit that is still moving finishes its move first. It goes to
						// its attack position when it has a target, and otherwise back to its
						// formation position at ComeBackSpeed. Only a stopped unit lands or turns
						// tired.
						if(ownerUnit.isMoving)
						{
							if(ownerUnit.targetUnit != null)
							{	// Àû ÀÖÀ½
								walkInfo.movePosition = ownerUnit.attackPosition;	// °ø°Ý À§Ä¡·Î
								walkInfo.moveSpeed = DDVariable.ActionWalkSpeed;	// İ±¸°£ ÀÌµ¿
								CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_MOVE, 0f, walkInfo);
							}
							else
							{	// Àû ¾øÀ½
								walkInfo.movePosition = ownerUnit.formationPosition;	// ÁøÇü À§Ä¡·Î
								walkInfo.moveSpeed = DDVariable.ComeBackSpeed;	// 빠르게
								CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_MOVE, 0f, walkInfo);
							}
						}
						else
						{
							// A flying unit is brought down with FLYEND first. The Tired input is
							// sent on a later idle pass once the unit is on the ground.
							if(ownerUnit.isFlying)
							{
								CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_FLYEND, 0f);
							}
							else
							{
								CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_TIRED, 0f);
							}
						}
					}
				}
				else
				{
					if(BattleStage.Instance.currentStatus == BattleStage.Status.PVPReady || BattleStage.Instance.currentStatus == BattleStage.Status.BattleEnd)
					{
						// The true parameter becomes ignoreStateEnd in OnEnter. Without it,
						// OnEnter would end at once, because _StateEndCheck returns true for any
						// non-battle status, and this would send IDLE again in a loop.
						CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_IDLE, 0f, true);
					}
					else
					{
						// Sends a move to the unit's current position, so the unit goes to the
						// move state while staying where it is.
						walkInfo.movePosition = ownerUnit.cachedTransform.position;
						walkInfo.moveSpeed = DDVariable.ActionWalkSpeed;
						CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_MOVE, 0f, walkInfo);
					}
				}
			}
			else if(!BattleStage.Instance.isPVPStage)
			{
				CState_BattleUnit_Walk.WalkInfo walkInfo = new CState_BattleUnit_Walk.WalkInfo();
			
				// The order of the else-if chain below sets priority: stun, then tired, then a
				// flight mismatch, then a target, then still moving, then idle.
				if(BattleStage.Instance.currentStatus == BattleStage.Status.Battle || BattleStage.Instance.currentStatus == BattleStage.Status.PVPBattle)
				{
					if(ownerUnit.AvailableAction)
					{	// ÇàµæÀÌ ÃÖ´ëÄ¡ ÀÌ»ó, ¾×¼Ç½ÃÀÛ
						// The gauge-full action starts before CheckActionTarget and before the
						// chain below, so those checks run after ActionStart has had its effect.
						ownerUnit.ActionStart();
					}

					ownerUnit.CheckActionTarget();

					// A stun counts here only on the ground. A stunned flying unit falls through
					// to the tired and flight checks instead.
					if(!ownerUnit.isFlying && ownerUnit.isStun)
					{	// ½ºÅÏ»óÅÂ
						CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_STUN, 0f);
					}
					else if(ownerUnit.isTired)
					{	// ÇÇ·Î
						if(ownerUnit.isMoving)
						{
							if(ownerUnit.targetUnit != null)
							{	// Àû ÀÖÀ½
								walkInfo.movePosition = ownerUnit.attackPosition;	// °ø°Ý À§Ä¡·Î
								walkInfo.moveSpeed = DDVariable.ActionWalkSpeed;	// İ±¸°£ ÀÌµ¿
								CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_MOVE, 0f, walkInfo);
							}
							else
							{	// Àû ¾øÀ½
								walkInfo.movePosition = ownerUnit.formationPosition;	// ÁøÇü À§Ä¡·Î
								walkInfo.moveSpeed = DDVariable.ComeBackSpeed;	// 빠르게
								CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_MOVE, 0f, walkInfo);
							}
						}
						else
						{
							if(ownerUnit.isFlying)
							{
								CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_FLYEND, 0f);
							}
							else
							{
								CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_TIRED, 0f);
							}
						}
					}
					else if(ownerUnit.isFlying != ownerUnit.currentAction.isFlyAction)
					{
						if(ownerUnit.currentAction.isFlyAction)
						{
							CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_FLYSTART, 0f);
						}
						else
						{
							CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_FLYEND, 0f);
						}
					}
					else if(ownerUnit.targetUnit != null)
					{	// Àû ÀÖÀ½
						walkInfo.movePosition = ownerUnit.attackPosition;	// °ø°Ý À§Ä¡·Î
						walkInfo.moveSpeed = DDVariable.ActionWalkSpeed;	// İ±¸°£ ÀÌµ¿
						CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_MOVE, 0f, walkInfo);
					}
					else if(ownerUnit.isMoving)
					{
						walkInfo.movePosition = ownerUnit.formationPosition;
						walkInfo.moveSpeed = DDVariable.ComeBackSpeed;
						CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_MOVE, 0f, walkInfo);
					}
					else
					{
						// Sends true so the re-entered idle state ignores its end check on entry.
						CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_IDLE, 0f, true);
					}
				}
				else
				{
					if(BattleStage.Instance.currentStatus == BattleStage.Status.PVPReady || BattleStage.Instance.currentStatus == BattleStage.Status.BattleEnd)
					{
						CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_IDLE, 0f, true);
					}
					else
					{
						walkInfo.movePosition = ownerUnit.cachedTransform.position;
						walkInfo.moveSpeed = DDVariable.ActionWalkSpeed;
						CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_MOVE, 0f, walkInfo);
					}
				}
			}
			else
			{
				// The PVP branch has no tired check. A stun applies even while flying. A move to
				// the attack position depends on the action's progress being Start, not on whether
				// targetUnit is set.
				CState_BattleUnit_Walk.WalkInfo walkInfo = new CState_BattleUnit_Walk.WalkInfo();
			
				if(BattleStage.Instance.currentStatus == BattleStage.Status.Battle || BattleStage.Instance.currentStatus == BattleStage.Status.PVPBattle)
				{
					if(ownerUnit.AvailableAction)
					{	// ÇàµæÀÌ ÃÖ´ëÄ¡ ÀÌ»ó, ¾×¼Ç½ÃÀÛ
						ownerUnit.ActionStart();
					}

					ownerUnit.CheckActionTarget();

					if(ownerUnit.isStun)
					{	// ½ºÅÏ»óÅÂ
						CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_STUN, 0f);
					}
					else if(ownerUnit.isFlying != ownerUnit.currentAction.isFlyAction)
					{
						if(ownerUnit.currentAction.isFlyAction)
						{
							CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_FLYSTART, 0f);
						}
						else
						{
							CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_FLYEND, 0f);
						}
					}
					else if(ownerUnit.currentAction.progress == BattleAction.Progress.Start)
					{	// ½ÃÀÛµµ ¾ÈÇÔ
						walkInfo.movePosition = ownerUnit.attackPosition;	// °ø°Ý À§Ä¡·Î
						walkInfo.moveSpeed = DDVariable.ActionWalkSpeed;	// İ±¸°£ ÀÌµ¿
						CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_MOVE, 0f, walkInfo);
					}
					else if(ownerUnit.isMoving)
					{
						walkInfo.movePosition = ownerUnit.formationPosition;
						walkInfo.moveSpeed = DDVariable.ComeBackSpeed;
						CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_MOVE, 0f, walkInfo);
					}
					else
					{
						CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_IDLE, 0f, true);
					}
				}
				else
				{
					if(BattleStage.Instance.currentStatus == BattleStage.Status.PVPReady || BattleStage.Instance.currentStatus == BattleStage.Status.BattleEnd)
					{
						CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_IDLE, 0f, true);
					}
					else
					{
						walkInfo.movePosition = ownerUnit.cachedTransform.position;
						walkInfo.moveSpeed = DDVariable.ActionWalkSpeed;
						CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_MOVE, 0f, walkInfo);
					}
				}
			}
		}
		
		/// <summary>
		/// Called for each arrival in idle, including re-entry from an IDLE input.
		/// </summary>
		public override void OnEnter()
		{			
			m_stateTimer = 0.0f;
			m_stateTime = ownerFSM.ownerObject.currFSMMsg.m_stateTotalTime;

			// Takes m_param as the ignore flag. When m_param is non-null it must hold a bool, or
			// the unboxing cast throws InvalidCastException.
			bool ignoreStateEnd = ownerFSM.ownerObject.currFSMMsg.m_param != null ? (bool)ownerFSM.ownerObject.currFSMMsg.m_param : false;
			// Example: with status BattleEnd and the message sent with true, the check passes but
			// is ignored, so the unit stays in UPDATE. With no parameter, OnEnd runs at once.
			if(_StateEndCheck() && !ignoreStateEnd)
			{
				stateStepID = STATE_STEP.STATE_STEP_END;
				OnEnd();
				return;
			}
			
			stateStepID = STATE_STEP.STATE_STEP_UPDATE;

			ownerUnit.SetDefaultMoveDir();

			if(ownerUnit.isFlying)
			{
				// Plays the loop only when a different animation is showing. If fly is already
				// playing, only its speed goes back to 1, so the loop is not restarted.
				if(ownerUnit.animator.currentAnimationType != BattleUnitAnimationType.fly)
				{
					ownerUnit.animator.PlayAnimation(BattleUnitAnimationType.fly, true, 1.0f);
				}
				else
				{
					ownerUnit.animator.SetAnimationSpeed(1.0f);
				}
			}
			else
			{
				if(ownerUnit.animator.currentAnimationType != BattleUnitAnimationType.idle)
				{
					ownerUnit.animator.PlayAnimation(BattleUnitAnimationType.idle, true, 1.0f);
				}
				else
				{
					ownerUnit.animator.SetAnimationSpeed(1.0f);
				}
			}
		}

		/// <summary>
		/// Only non-PVP stages fill the gauge here. PVP idle just watches for the end condition.
		/// </summary>
		public override void OnUpdate()
		{
			if(!BattleStage.Instance.isPVPStage)
			{
				if(!_StateEndCheck())
				{
					// The gauge grows by the frame's delta time only while the stage is running,
					// the game is not over, the unit is not moving and able to act, and no
					// tutorial is on.
					if(BattleStage.Instance.stageEnd == false && 
					   BattleStage.Instance.gameOver == false && 
					   ownerUnit.isMoving == false &&
					   ownerUnit.isUnableAction == false &&
						BattleStage.Instance.isOnTutorial == false)
					{
						ownerUnit.IncreaseActionGauge(Time.deltaTime);
					}
				}
				else
				{
					stateStepID = STATE_STEP.STATE_STEP_END;
				}
			}
			else
			{
				if(_StateEndCheck())
				{
					stateStepID = STATE_STEP.STATE_STEP_END;
				}
			}
		}
		
		public override void SetStateID()
		{
			stateID = FSM_STATE.FSM_STATE_ID_IDLE;
		}
		
		/// <summary>
		/// Accepts every input listed, IDLE included, so the state can be re-entered. Any other
		/// input returns false and the unit stays in idle.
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
				
				case FSM_INPUT.FSM_INPUT_ID_TIRED:
					nNextStateID = FSM_STATE.FSM_STATE_ID_TIRED;
					stateChanged = true;
					break;
				
				case FSM_INPUT.FSM_INPUT_ID_STUN:
					nNextStateID = FSM_STATE.FSM_STATE_ID_STUN;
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

		/// <summary>
		/// The PVP and non-PVP branches run the same checks in the same order. A status other than
		/// Battle or PVPBattle ends idle first of all.
		/// </summary>
		bool _StateEndCheck()
		{
			if(BattleStage.Instance.isPVPStage == false)
			{
				if(BattleStage.Instance.currentStatus != BattleStage.Status.Battle && BattleStage.Instance.currentStatus != BattleStage.Status.PVPBattle)
				{
					return true;
				}

				// This false takes precedence over the checks below it. For example, a tired unit
				// with AvailableWalk false keeps idling.
				if(!ownerUnit.AvailableWalk)
				{
					return false;
				}
				
				if(ownerUnit.AvailableAction)
				{	// ÇàµæÀÌ ÃÖ´ëÄ¡ ÀÌ»ó, ¾×¼Ç½ÃÀÛ
					return true;
				}

				if(ownerUnit.isMoving)
				{
					return true;
				}

				if(ownerUnit.isTired)
				{
					return true;
				}
			}
			else
			{
				if(BattleStage.Instance.currentStatus != BattleStage.Status.Battle && BattleStage.Instance.currentStatus != BattleStage.Status.PVPBattle)
				{
					return true;
				}
				
				if(!ownerUnit.AvailableWalk)
				{
					return false;
				}
				
				if(ownerUnit.AvailableAction)
				{	// ÇàµæÀÌ ÃÖ´ëÄ¡ ÀÌ»ó, ¾×¼Ç½ÃÀÛ
					return true;
				}
				
				if(ownerUnit.isMoving)
				{
					return true;
				}
				
				if(ownerUnit.isTired)
				{
					return true;
				}
			}
	
			return false;
		}
	}
}

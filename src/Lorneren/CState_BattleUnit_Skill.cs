/*
 * Runs a battle unit's skill state: sound and effect, the skill name text, one pass of the skill
 * animation and a hit action. It hooks the Spine track's Event, End and Complete callbacks. A
 * "hit" event sets the hit count and launches the unit's action object or an effect. The state
 * ends once the animation has finished and no action object is still running. _StateEnd unhooks
 * the track, stops the hit action and closes the action, and it runs from OnEnd and from
 * Transition on any input that is accepted.
 */
using System;
using UnityEngine;
using Spine;

namespace Lorneren
{
	/// <summary>
	/// Ä³¸¯ÅÍ Skill »óÅÂ ÇÔ¼öµé.
	/// </summary>
	public class CState_BattleUnit_Skill : CState_BattleUnit_Base 
	{
		/// <summary>
		/// The track returned by PlayAnimation. Its handlers are attached in OnEnter and removed in
		/// _StateEnd.
		/// </summary>
		public TrackEntry track;
		/// <summary>
		/// Set by either Complete or End from the track.
		/// </summary>
		bool animationEnd;
		/// <summary>
		/// True while the action object's action runs, and cleared by its callback. It holds back
		/// both the end check and the HIT transition.
		/// </summary>
		bool showActionObject;
		HUDLabel skillMessage;

		/// <summary>
		/// _StateEnd comes first so the track handlers and the hit action are released before the
		/// next input is sent. A dead unit is sent HIT, and Transition accepts HIT only when the
		/// unit is dead.
		/// </summary>
		public override void OnEnd()
		{
			_StateEnd();

			if(ownerUnit.isDie)
			{
				CFSM.SendFSMMessage(ownerFSM.ownerObject, FSM_INPUT.FSM_INPUT_ID_HIT, 0f);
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
			
			// Both flags are reset before the end check so a previous skill's values do not carry
			// into this one.
			animationEnd = false;
			showActionObject = false;

			if(_StateEndCheck())
			{
				stateStepID = STATE_STEP.STATE_STEP_END;
				OnEnd();
				return;
			}

			stateStepID = STATE_STEP.STATE_STEP_UPDATE;

			if(ownerUnit.currentAction.skill != null && !String.IsNullOrEmpty(ownerUnit.currentAction.skill.actionSound))
			{	// ¼­´Â¼Ò¸® Ãâ·Â
				SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, ownerUnit.currentAction.skill.actionSound);
			}

			if(ownerUnit.currentAction.skill != null && !String.IsNullOrEmpty(ownerUnit.currentAction.skill.actionEffect))
			{	// »ç¿ëÀÚ ÀÌÆåÆ® Ãâ·Â
				EffectObject effect = Singleton<EffectObjectPool>.Instance.ShowObject(ownerUnit.currentAction.skill.actionEffect, BattleStage.Instance.Stage, ownerUnit.centerPos, true);

				if(effect is SpineEffect)
				{
					((SpineEffect)effect).PlayAnimation("animation", false);
				}
			}

			// Like the checks above, the skill name is shown only when a skill is set.
			if(ownerUnit.currentAction.skill != null)
			{
				ownerUnit.ShowTextBox(ownerUnit.currentAction.skill.name, 0.4f);
			}

			ownerUnit.SetDefaultMoveDir();

			// Plays once (loop false). If no track is returned, no handlers are attached,
			// animationEnd is never set, and the state leaves only through an accepted input.
			track = ownerUnit.animator.PlayAnimation(ownerUnit.unit.skillAnimatioin, false, 1.0f);
			ownerUnit.StartHitAction(ownerUnit.currentAction.hitTime, ownerUnit.currentAction.hitCount, null);

			if(track != null)
			{
				track.Event += Track_Event;
				track.End += Track_End;
				track.Complete += Track_Complete;
			}
		}

		void Track_Complete(TrackEntry trackEntry)
		{
			animationEnd = true;
		}

		void Track_Event(TrackEntry trackEntry, Spine.Event e)
		{
			switch(e.data.name)
			{
				case "hit":
				{
					// The event's integer value replaces the action's hitCount.
					ownerUnit.currentAction.hitCount = e.Int;
					
					if(ownerUnit.actionObject != null)
					{
						showActionObject = true;
						// The callback clears the flag when the action object finishes, which lets
						// _StateEndCheck pass.
						ownerUnit.actionObject.StartAction(ownerUnit.currentAction, delegate() {
							showActionObject = false;
						});
					}
					else if(ownerUnit.targetUnit != null && ownerUnit.currentAction.skill != null && !String.IsNullOrEmpty(ownerUnit.currentAction.skill.actionObject))
					{
						// Spawns the effect at the unit's action point when an
						// ActionPointTransform exists, otherwise at centerPos.
						Singleton<EffectObjectPool>.Instance.ShowObject(ownerUnit.currentAction.skill.actionObject, BattleStage.Instance.Stage, ownerUnit.objectSize.ActionPointTransform != null ? ownerUnit.objectSize.ActionPointTransform.position : ownerUnit.centerPos, true);
					}
				}
				break;
			}
		}

		void Track_End(TrackEntry trackEntry)
		{
			animationEnd = true;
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
			stateID = FSM_STATE.FSM_STATE_ID_SKILL;
		}
		
		/// <summary>
		/// ATTACK, SKILL, TIRED and STUN are not listed, so they are ignored while the skill runs.
		/// HIT is ignored unless the unit is dead and no action object is active.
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

					if(ownerUnit.isDie && showActionObject == false)
					{
						nNextStateID = FSM_STATE.FSM_STATE_ID_HIT;
						stateChanged = true;
					}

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

			// Cleans up here because leaving through Transition does not pass through OnEnd.
			if(stateChanged)
			{
				_StateEnd();
			}
			
			return stateChanged;
		}

		bool _StateEndCheck()
		{
			if(animationEnd && !showActionObject)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Removing the handlers keeps a track that is still playing from calling back into this
		/// state object after it has left.
		/// </summary>
		void _StateEnd()
		{
			if(track != null)
			{
				track.Event -= Track_Event;
				track.End -= Track_End;
				track.Complete -= Track_Complete;

				track = null;
			}

			ownerUnit.StopHitAction();

			// The progress check keeps fatigue and ActionEnd from being applied again to an action
			// already at End.
			if(ownerUnit.currentAction.progress != BattleAction.Progress.End)
			{
				ownerUnit.IncreaseFatigue(Util.Rand(1, DDVariable.SkillFatigue));
				ownerUnit.ActionEnd();
			}
		}
	}
}

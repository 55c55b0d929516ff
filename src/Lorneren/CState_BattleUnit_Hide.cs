/*
 * Removes a unit from the battle. On entry it sets a fixed 3-second state time. For a dead unit it
 * spawns a tombstone effect with sound, registers it as a map object and, outside PVP, adds the
 * unit's drops to the stage. Every entry, dead or not, then hides the unit and asks the stage to
 * check whether the battle has ended. Only an IDLE input leaves this state.
 */
using Spine.Unity;
using UnityEngine;

namespace Lorneren
{
	/// <summary>
	/// Battle unit Hide State
	/// </summary>
	public class CState_BattleUnit_Hide : CState_BattleUnit_Base
    {
        public CState_BattleUnit_Hide() : base()
        {
        }

        public override void OnEnd()
        {
            _StateEnd();
        }

        public override void OnEnter()
		{
			m_stateTimer = 0f;
			// Fixed here rather than taken from the incoming message as the other states do.
			m_stateTime = 3f;

			stateStepID = STATE_STEP.STATE_STEP_UPDATE;

            if (ownerUnit.isDie)
            {
                // Placed at the unit's bottom transform when one exists, otherwise at its own
                // cached position.
                var tombObject = (SpineEffect)Singleton<EffectObjectPool>.Instance.ShowObject("tombstone", BattleStage.Instance.Stage, ownerUnit.objectSize.BottomTransform != null ? ownerUnit.objectSize.BottomTransform.position : ownerUnit.cachedTransform.position, true);
				tombObject.isAutoDestory = false;
				SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, "tomstone");

				var tombMapObject = tombObject.GetComponent<BattleMapObject>();
				if (tombMapObject == null) tombMapObject = tombObject.gameObject.AddComponent<BattleMapObject>();
				if (tombMapObject != null)
				{
					BattleStage.Instance.BGManager.RegisterMapObject(tombMapObject);
				}

				if (tombObject != null)
				{
                    // The map object stays registered until the effect's end action runs.
                    tombObject.SetEndAction(() => {
                        BattleStage.Instance.BGManager.UnregisterMapObject(tombMapObject);
                    });
					// Plays die_start once and then loops die_idle; after 5 seconds die_end is
					// played.
					tombObject.skeleton.state.SetAnimation(0, "die_start", false);
					tombObject.skeleton.state.AddAnimation(0, "die_idle", true, 0f);
					tombObject.StartCoroutine(tombObject.delayAction(5f, () => 
					{ 
						tombObject.PlayAnimation("die_end", false, true); 
					}));
                }

                //드랍 아이템
                if(!BattleStage.Instance.isPVPStage && ownerUnit.appearInfo != null)
                {
                    var dropInfo = ownerUnit.DropItem();
                    if(dropInfo.Count > 0)
                    {
                        BattleStage.Instance.dropItems.AddRange(dropInfo);
                    }
                        
                }
            }
			ownerUnit.HideObject();
			BattleStage.Instance.CheckBattleEnd(ownerUnit);
		}


		public override void OnUpdate()
		{
		}

		public override void SetStateID()
		{
			stateID = FSM_STATE.FSM_STATE_ID_HIDE;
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

				default:
					break;
			}

			if (boTrans == true)
			{
				_StateEnd();
			}

			return boTrans;
		}

		private void _StateEnd()
		{
		}
	}
}

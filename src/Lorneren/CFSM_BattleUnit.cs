/*
 * Fills the battle unit's state table with one instance of each of ten battle states, keyed by
 * stateID, and makes Hide the starting state.
 */
namespace Lorneren
{
	/// <summary>
	/// 전투용 Unit 임.
	/// </summary>
	public class CFSM_BattleUnit : CFSM
	{
		/// <summary>
		/// The base constructor calls this through Init, and each state's ownerFSM is set only
		/// after it returns, so no state may use ownerFSM here.
		/// </summary>
		public override void SetupState()
		{
			currStateID = FSM_STATE.FSM_STATE_ID_HIDE;

			AddState( new CState_BattleUnit_Idle() );
			AddState( new CState_BattleUnit_Hide() );
			AddState( new CState_BattleUnit_Walk() );
            AddState(new CState_BattleUnit_Attack());
            AddState(new CState_BattleUnit_FlyStart());
            AddState(new CState_BattleUnit_FlyEnd());
            AddState(new CState_BattleUnit_Hit());
            AddState(new CState_BattleUnit_Skill());
            AddState(new CState_BattleUnit_Tired());
            AddState(new CState_BattleUnit_Stun());

            currState = GetState( currStateID );
		}
    }
}

using System.Collections.Generic;
using UnityEngine;

namespace Lorneren
{
	/// <summary>
	/// FSM : Finite State Machine
	/// </summary>
	public abstract class CFSM
	{
		/// <summary>
		/// 메시지 리스트.
		/// </summary>
		private List<CFSMMsg> m_List_FSMMsg = new List<CFSMMsg>();
		/// <summary>
		/// 상태 사전.
		/// </summary>
		private Dictionary<FSM_STATE, CState> m_Map_State = new Dictionary<FSM_STATE, CState>();

		/// <summary>
		/// 현재 상태.
		/// </summary>
		private CState m_CurrState;
		public CState currState
		{
			get { return m_CurrState; }
			set { m_CurrState = value; }
		}

		public int MsgCount { get { return m_List_FSMMsg.Count; } }

		/// <summary>
		/// 현재 상태 ID.
		/// </summary>
		private FSM_STATE m_nCurrStateID = FSM_STATE.FSM_STATE_ID_HIDE;
		public FSM_STATE currStateID
		{
			get { return m_nCurrStateID; }
			set { m_nCurrStateID = value; }
		}

		public int m_nTrolTemplateID = 10507;

		private TObject m_ownerObject;
		public TObject ownerObject
		{
			get { return m_ownerObject; }
			set { m_ownerObject = value; }
		}

		/// <summary>
		/// Init runs from the base constructor, so SetupState in a subclass executes before that
		/// subclass's own field initializers and constructor body.
		/// </summary>
		public CFSM()
		{
			Init();
		}

		/// <summary>
		/// 메시지를 추가한다.
		/// </summary>
		/// <param name="FSMMsg">Message.</param>
		public void AddFSMMsg( CFSMMsg FSMMsg )
		{
			m_List_FSMMsg.Add( FSMMsg );
		}

		/// <summary>
		/// 상태를 추가한다.
		/// </summary>
		/// <param name="state">State.</param>
		public void AddState( CState state )
		{
			// Dictionary.Add throws on a duplicate key, so each state class must report a distinct
			// stateID.
			m_Map_State.Add( state.stateID, state );
		}

		/// <summary>
		/// 상태를 얻어온다.
		/// </summary>
		/// <returns>The state.</returns>
		/// <param name="nStateID">N state I.</param>
		public CState GetState( FSM_STATE nStateID )
		{
			if ( !m_Map_State.ContainsKey( nStateID ) )
			{
				return null;
			}

			return m_Map_State[nStateID];
		}

		/// <summary>
		/// 초기화. 에이전트와 함께 사라질 수 있으니 주의할 것.
		/// </summary>
		public void Init()
		{
			SetupState();

			// Every state gets its back-reference here, after SetupState has registered them; a
			// state added later through AddState never gets ownerFSM set.
			foreach ( KeyValuePair<FSM_STATE, CState> pair in m_Map_State )
			{
				pair.Value.ownerFSM = this;
			}
		}

		
		/// <summary>
		/// 해당 FSM에 메세지 보내기
		/// </summary>
		/// <param name="tObject">메세지를 받을 객체</param>
		/// <param name="nInputID">입력한 ID</param>
		public static void SendFSMMessage( TObject tObject, FSM_INPUT nInputID, float stateTotalTime = 0f, object param = null )
		{
			if ( tObject != null )
			{
				CFSMMsg backMsg = new CFSMMsg
				{
					m_nInputID = nInputID,
					m_param = param,
                    m_stateTotalTime = stateTotalTime
                };

				tObject.PushFSMMsg( backMsg );
			}
		}

		/// <summary>
		/// FSM 메세지를 처리한다.
		/// </summary>
		private void ProcessFSMMsg()
		{
			// Messages are applied in queue order and each accepted one re-enters a state, so only
			// the last accepted message decides the state left after this frame.
			foreach ( CFSMMsg FSMMsg in m_List_FSMMsg )
			{
				FSM_STATE nNextStateID;
				if ( Transition( FSMMsg, out nNextStateID ) )
				{
					CState nextState = GetState( nNextStateID );
					// A transition to an ID with no registered state is dropped and the current
					// state stays.
					if ( nextState == null )
					{
						continue;
					}

					currState = nextState;
					currStateID = nNextStateID;
					currState.Init();
					
					// currFSMMsg is set after currState.Init(), so an entered state that reads
					// currFSMMsg during Init sees the previous message, not this one.
					ownerObject.currFSMMsg = FSMMsg;
				}
			}

			// Messages sent while this list is being iterated would throw, so states must not
			// enqueue from Init through this FSM's own list.
			m_List_FSMMsg.Clear();
		}



		/// <summary>
		/// 해제될 때 처리를 넣어준다.
		/// </summary>
		public void Release()
		{
			m_List_FSMMsg.Clear();
			m_List_FSMMsg = null;
			m_Map_State.Clear();
			m_Map_State = null;
		}

		/// <summary>
		/// 실행 중일 때 처리를 넣어준다.
		/// </summary>
		public virtual void Run()
		{
		}

		/// <summary>
		/// 현재 상태에서 메세지에 따른 다음 상태를 구한다.
		/// </summary>
		private bool Transition( CFSMMsg FSMMsg, out FSM_STATE nNextStateID )
		{
			// Throws if no state is current; this happens when SetupState found no state for the
			// starting ID.
			return currState.Transition( FSMMsg, out nNextStateID );
		}

		/// <summary>
		/// 상태를 유지한다.
		/// </summary>
		public void Update()
		{
			// 큐에 저장된 FSM 메세지를 처리한다.
			ProcessFSMMsg();
			// States update after the queue is drained, so a message sent during Update waits
			// until the next frame.
			if (currState != null) currState.Update();
			
			Run();
		}

		public abstract void SetupState();
	}
}

/*
 * FSM input message; Init resets input to idle, time to 0 and parameter to null.
 */
using UnityEngine;

public class CFSMMsg
{
	public FSM_INPUT m_nInputID;
	public object m_param;
	public float m_stateTotalTime;
	
	public void Init()
	{
		m_nInputID = FSM_INPUT.FSM_INPUT_ID_IDLE;
		m_stateTotalTime = 0.0f;
		m_param = null;
	}
}

/*
 * Defines the abstract base for finite-state-machine states and a record type that parses one
 * battle log entry. A CState tracks which step it is in, and each Update call runs the handler for
 * that step, so derived states move between enter, update and end by assigning stateStepID.
 * Transition lets the owning machine ask which state an input message leads to. RecordData turns a
 * loosely typed List<object> entry into typed fields, shifting unit indices from one-based to
 * zero-based.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lorneren
{
    public abstract class CState
    {
        FSM_STATE m_nStateID;
        STATE_STEP m_nStateStepID = STATE_STEP.STATE_STEP_ENTER;
        CFSM      m_OwnerFSM;

        /// <summary>
        /// Timing pair shared with derived states: m_stateTimer accumulates elapsed time and
        /// m_stateTime holds the length it is compared against.
        /// </summary>
        protected float     m_stateTimer;
        protected float     m_stateTime;

        /// <summary>
        /// Init runs first so the step starts at enter, then SetStateID lets the derived class fill
        /// stateID. Being a virtual call from the base constructor, SetStateID runs before the
        /// derived constructor body, so it must not rely on anything that body sets.
        /// </summary>
        public CState()
        {
            Init();
            SetStateID();
        }

        public FSM_STATE stateID
        {
            get { return m_nStateID; }
            set { m_nStateID = value; }
        }

        public STATE_STEP stateStepID
        {
            get { return m_nStateStepID; }
            set { m_nStateStepID = value; }
        }

        public CFSM ownerFSM
        {
            get { return m_OwnerFSM; }
            set { m_OwnerFSM = value; }
        }

        public void Init()
        {
            m_nStateStepID = STATE_STEP.STATE_STEP_ENTER;
        }
     
        public virtual void OnEnter2()
        {
        }
     
        public virtual void OnUpdate2()
        {
        }

        public void Update()
        {
            _Update();
        }

        /// <summary>
        /// Runs exactly one handler per call, chosen by the current step. A handler that changes
        /// the step takes effect on the next Update unless it calls the next handler itself. Any
        /// step value without a case does nothing.
        /// </summary>
        protected virtual void _Update()
        {
            switch (m_nStateStepID)
            {
                case STATE_STEP.STATE_STEP_ENTER:					
                    OnEnter();
                    break;

                case STATE_STEP.STATE_STEP_UPDATE:
                    OnUpdate();
                    break;

                case STATE_STEP.STATE_STEP_END:
                    OnEnd();
                    break;
     
                case STATE_STEP.STATE_STEP_ENTER2:
                    OnEnter2();
                    break;
     
                case STATE_STEP.STATE_STEP_UPDATE2:
                    OnUpdate2();
                    break;
            }
        }

        public void SetStateStep(STATE_STEP stateStep)
        {
            m_nStateStepID = stateStep;
        }

        public abstract void OnEnd();      
        public abstract void OnEnter();
        public abstract void OnUpdate();        
        public abstract bool Transition(CFSMMsg FSMMsg, out FSM_STATE nNextStateID);
        public abstract void SetStateID();       
  }

    /// <summary>
    /// Every setter is private, so values come only from SetData, SetTargetUnit or Clone.
    /// </summary>
    public class RecordData
    {
        public string playTeam { get; private set; }
        public int unitIndex { get; private set; }
        public BattleStatus commandId { get; private set; }
		public int damage { get; private set; }
		public int hitCount { get; private set; }
        public bool isWeekAttack { get; private set; }
        public int hitPoint_A_Team { get; private set; }
        public int hitPoint_B_Team { get; private set; }
        public string targetTeam { get; private set; }
        public int targetIndex { get; private set; }
        public BattleUnit targetUnit { get; private set; }

        public RecordData(List<object> data = null)
    	{
    		if (data != null)
                SetData(data);
    	}

        /// <summary>
        /// Reads fields by position. Numbers may arrive boxed as int or long, so each is unboxed by
        /// testing for long first; any other boxed type in those positions throws
        /// InvalidCastException.
        /// </summary>
        public void SetData(List<object> datas)
        {
            // A numeric first element marks either a hit-point snapshot or a bare command; a
            // string first element marks a unit action.
            if (datas[0] is int || datas[0] is long)
            {
                int id = datas[0] is long ? (int)(long)datas[0] : (int)datas[0];

                // Non-negative: datas[0] and datas[1] are the two teams' hit points, e.g. [120,
                // 80] gives ChangeHP with A=120 and B=80. Negative: the number itself is cast to a
                // BattleStatus and nothing else is read.
                if (id >= 0)
                {
                    this.commandId = BattleStatus.ChangeHP;
                    this.hitPoint_A_Team = datas[0] is long ? (int)(long)datas[0] : (int)datas[0];
                    this.hitPoint_B_Team = datas[1] is long ? (int)(long)datas[1] : (int)datas[1];
                }
                else this.commandId = (BattleStatus)id;
            }
    		else
    		{
                this.playTeam = (string)datas[0];
                // Indices in the entry are one-based, e.g. ["A", 3, cmd] stores unitIndex 2.
                // targetIndex is shifted the same way and stays -1 when the command has no target.
                this.unitIndex = (datas[1] is long ? (int)(long)datas[1] : (int)datas[1]) - 1;
                this.commandId = (BattleStatus)(datas[2] is long ? (int)(long)datas[2] : (int)datas[2]);

                this.damage = 0;
                this.hitCount = 1;
                this.targetIndex = -1;
                this.isWeekAttack = false;

                switch (this.commandId)
                {
                    case BattleStatus.Attacking:
                        this.targetTeam = (string)datas[3];
                        this.targetIndex = (datas[4] is long ? (int)(long)datas[4] : (int)datas[4]) - 1;
                        break;
                    case BattleStatus.Dead:
					case BattleStatus.Hitted:
                    case BattleStatus.CriHitted:
                        // Damage is optional: a list shorter than four gives 0, fractional values
                        // are floored (12.7 becomes 12), and unrecognized types give 0 rather than
                        // throwing.
                        this.damage = datas.Count < 4 ? 0 : 
                                      datas[3] is long ? (int)(long)datas[3] : 
                                      datas[3] is int ? (int)datas[3] :
                                      datas[3] is double ? (int)System.Math.Floor((double)datas[3]) :
                                      datas[3] is float ? Mathf.FloorToInt((float)datas[3]) : 0;
                        // Only the exact string "c" at index 4 sets isWeekAttack; a missing or
                        // non-string element leaves it false.
                        this.isWeekAttack = datas.Count > 4 ? datas[4] is string ? (string)datas[4] == "c" : false : false;
                        break;
                    case BattleStatus.MultiHitted:
                        this.damage = datas.Count < 4 ? 0 :
                                      datas[3] is long ? (int)(long)datas[3] :
                                      datas[3] is int ? (int)datas[3] :
                                      datas[3] is double ? (int)System.Math.Floor((double)datas[3]) :
                                      datas[3] is float ? Mathf.FloorToInt((float)datas[3]) : 0;
                        // For multi-hits index 4 carries the hit count, defaulting to 1 when
                        // absent, and the "c" marker moves to index 5.
                        this.hitCount = datas.Count > 4 ? datas[4] is long ? (int)(long)datas[4] : (int)datas[4] : 1;
                        this.isWeekAttack = datas.Count > 5 ? datas[5] is string ? (string)datas[5] == "c" : false : false;
                        break;
                }
    		}
        }

        public void SetTargetUnit(BattleUnit targetUnit)
        {
            this.targetUnit = targetUnit;
        }

        /// <summary>
        /// Builds a new instance through an object initializer, which can reach the private setters
        /// because it runs inside the class.
        /// </summary>
        public RecordData Clone()
        {
            return new RecordData
                {
                    playTeam = playTeam,
                    unitIndex = unitIndex,
                    commandId = commandId,
                    damage = damage,
                    hitCount = hitCount,
                    hitPoint_A_Team = hitPoint_A_Team,
                    hitPoint_B_Team = hitPoint_B_Team,
                    targetTeam = targetTeam,
                    targetIndex = targetIndex,
                };
        }
    }
}

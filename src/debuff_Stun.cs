// debuff_Stun.cs
using CytaVan;
using UnityEngine;

public class debuff_Stun : EKUnitStatus
{
    protected override void _Start()
    {
        base._Start();
    }

    public override void Enter(string skillId, EKSkillData.Attribute attribute)
    {
        base.Enter(skillId, attribute);
        // Sends the stun input to the owner's state machine on every Enter, after the base has
        // registered or rejected the entry, so even a weaker repeat that base.Enter ignored still
        // triggers it.
        Lorneren.CFSM.SendFSMMessage(owner, FSM_INPUT.FSM_INPUT_ID_STUN, 0, null);
    }
    
    protected override void _Apply(EKUnitStatusData attribute)
    {
        base._Apply(attribute);
        owner.statusMessage.ShowMessage(EKUnitStatusMessage.MessageType.debuff_Stun);
        power += attribute.power;
    }

    protected override void _Clear(EKUnitStatusData attribute)
    {
        power -= attribute.power;
    }

    protected override void _End()
    {
        base._End();
    }
}

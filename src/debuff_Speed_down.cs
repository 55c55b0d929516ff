// debuff_Speed_down.cs
using CytaVan;
using UnityEngine;

public class debuff_Speed_down : EKUnitStatus
{
    protected override void _Start()
    {
        base._Start();
    }
    
    protected override void _Apply(EKUnitStatusData attribute)
    {
        base._Apply(attribute);
        owner.statusMessage.ShowMessage(EKUnitStatusMessage.MessageType.debuff_Speed_down);
        power += attribute.power;
        // Animation speed is reapplied so the slow shows on the unit. It runs after power is
        // added, as the speed reads it.
        owner.animator.ApplyAnimationSpeed();//버프//디버프//스테이터스 이펙트 관련.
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

// debuff_Atk_down.cs
using CytaVan;
using UnityEngine;

public class debuff_Atk_down : EKUnitStatus
{
    protected override void _Start()
    {
        base._Start();
    }
    
    /// <summary>
    /// Adds the entry's power after showing the debuff_Atk_down message, so power holds the sum
    /// across all skills currently applying this debuff.
    /// </summary>
    protected override void _Apply(EKUnitStatusData attribute)
    {
        base._Apply(attribute);
        owner.statusMessage.ShowMessage(EKUnitStatusMessage.MessageType.debuff_Atk_down);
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

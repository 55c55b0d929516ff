// debuff_Evasion_down.cs
using CytaVan;
using UnityEngine;

public class debuff_Evasion_down : EKUnitStatus
{
    protected override void _Start()
    {
        base._Start();
    }
    
    /// <summary>
    /// Shows the debuff_Evasion_down message for each new or replacing entry and adds its power to
    /// the shared total.
    /// </summary>
    protected override void _Apply(EKUnitStatusData attribute)
    {
        base._Apply(attribute);
        owner.statusMessage.ShowMessage(EKUnitStatusMessage.MessageType.debuff_Evasion_down);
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

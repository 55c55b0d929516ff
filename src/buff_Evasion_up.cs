// buff_Evasion_up.cs
using CytaVan;
using UnityEngine;

public class buff_Evasion_up : EKUnitStatus
{
    protected override void _Start()
    {
        base._Start();
    }
    
    /// <summary>
    /// Starts the entry's countdown through the base, shows the buff_Evasion_up message and adds
    /// the entry's power; _Clear subtracts the same value.
    /// </summary>
    protected override void _Apply(EKUnitStatusData attribute)
    {
        base._Apply(attribute);
        owner.statusMessage.ShowMessage(EKUnitStatusMessage.MessageType.buff_Evasion_up);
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

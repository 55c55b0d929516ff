// buff_Acc_up.cs
using CytaVan;
using UnityEngine;

/// <summary>
/// Each applied entry of this status adds its attribute power to power and shows the buff_Acc_up
/// message; clearing the entry subtracts that amount again.
/// </summary>
public class buff_Acc_up : EKUnitStatus
{
    protected override void _Start()
    {
        base._Start();
    }

    protected override void _Apply(EKUnitStatusData attribute)
    {
        base._Apply(attribute);
        owner.statusMessage.ShowMessage(EKUnitStatusMessage.MessageType.buff_Acc_up);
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

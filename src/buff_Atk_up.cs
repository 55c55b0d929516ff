// buff_Atk_up.cs
using CytaVan;
using UnityEngine;

public class buff_Atk_up : EKUnitStatus
{
    protected override void _Start()
    {
        base._Start();
    }    

    /// <summary>
    /// Runs for each new or replacing entry: the base starts its countdown, the buff_Atk_up message
    /// shows, and the power is added. _Clear takes it back out when the entry expires or is
    /// replaced.
    /// </summary>
    protected override void _Apply(EKUnitStatusData attribute)
    {
        base._Apply(attribute);
        owner.statusMessage.ShowMessage(EKUnitStatusMessage.MessageType.buff_Atk_up);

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

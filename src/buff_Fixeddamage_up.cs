// buff_Fixeddamage_up.cs
using CytaVan;
using UnityEngine;

public class buff_Fixeddamage_up : EKUnitStatus
{
    protected override void _Start()
    {
        base._Start();
    }
    
    /// <summary>
    /// The base call sets the entry's remaining count before the buff_Fixeddamage_up message shows
    /// and its power joins the running total.
    /// </summary>
    protected override void _Apply(EKUnitStatusData attribute)
    {
        base._Apply(attribute);
        owner.statusMessage.ShowMessage(EKUnitStatusMessage.MessageType.buff_Fixeddamage_up);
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

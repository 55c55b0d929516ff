// debuff_Fixeddamage_down.cs
using CytaVan;
using UnityEngine;

public class debuff_Fixeddamage_down : EKUnitStatus
{
    protected override void _Start()
    {
        base._Start();
    }
    
    /// <summary>
    /// After the base sets the remaining count, shows the debuff_Fixeddamage_down message and adds
    /// the entry's power; a replaced entry was already subtracted in _Clear.
    /// </summary>
    protected override void _Apply(EKUnitStatusData attribute)
    {
        base._Apply(attribute);
        owner.statusMessage.ShowMessage(EKUnitStatusMessage.MessageType.debuff_Fixeddamage_down);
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

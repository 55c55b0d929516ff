// debuff_Def_down.cs
using CytaVan;
using UnityEngine;

public class debuff_Def_down : EKUnitStatus
{
    protected override void _Start()
    {
        base._Start();
    }
    
    /// <summary>
    /// Power goes up by the entry's amount here and down by the same amount in _Clear, so a
    /// replaced entry leaves no residue.
    /// </summary>
    protected override void _Apply(EKUnitStatusData attribute)
    {
        base._Apply(attribute);
        owner.statusMessage.ShowMessage(EKUnitStatusMessage.MessageType.debuff_Def_down);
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

// buff_Def_up.cs
using CytaVan;
using UnityEngine;

public class buff_Def_up : EKUnitStatus
{
    protected override void _Start()
    {
        base._Start();
    }
    
    protected override void _Apply(EKUnitStatusData attribute)
    {
        // Instead of a status message, this shows a pooled "buff_Def_up" effect at half the
        // owner's height above its center transform. isAutoDestory is set false, and the effect
        // plays its "animation" clip as a SpineEffect.
        Vector3 offset = new Vector3(0, owner.objectSize.halfHeight, 0);
        Lorneren.EffectObject obj = Lorneren.Singleton<Lorneren.EffectObjectPool>.Instance.ShowObject_LocalPosition("buff_Def_up", owner.objectSize.CenterTransform, offset);

        if (obj != null)
        {
            obj.isAutoDestory = false;
            Lorneren.SpineEffect spineEffect = obj as Lorneren.SpineEffect;
            spineEffect.PlayAnimation("animation", false, true);
        }        

        base._Apply(attribute);
        // Power is added after the base has started the entry's countdown, so power always equals
        // the sum of the live entries.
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

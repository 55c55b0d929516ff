/*
 * Carries the dragon unit for the detail popup; only subclasses may reassign it.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class DragonDetailInfoPopupData : PopupData
{
    public Unit dragon { get; protected set; }

    public DragonDetailInfoPopupData(Unit dragon)
    {
        this.dragon = dragon;
    }
}

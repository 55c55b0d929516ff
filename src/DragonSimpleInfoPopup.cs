/*
 * A small popup that shows a dragon's stats and spirit slots; its data class just wraps the Unit
 * passed in. SetPopupInfo fills the shared DragonInfoUI and then walks the spirit cells. A cell is
 * shown only for slot indices below the dragon's SoulMax, and it shows the spirit equipped at that
 * index or an empty state.
 */
using System;
using UnityEngine;
using SA.Common.Pattern;


public class DragonSimpleInfoPopupData : PopupData
{
    public DragonSimpleInfoPopupData(Unit dragon)
    {
        this.dragon = dragon;
    }

    /// <summary>
    /// Can only be set through the constructor or by subclasses.
    /// </summary>
    public Unit dragon { get; protected set; }
}


public class DragonSimpleInfoPopup : PopupUI
{
    public DragonInfoUI m_dragonInfoUI;

    [Header("Spirit")]
    public SpiritCell[] m_spiritCells;
    public UIGrid m_spiritGrid;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
    {
        DragonSimpleInfoPopupData p = popupData as DragonSimpleInfoPopupData;

        if (p)
        {
            if (m_dragonInfoUI)
            {
                m_dragonInfoUI.Show(p.dragon, LowDepth);
            }

            for (int i = 0; i < m_spiritCells.Length; ++i)
            {
                // Cells at or past SoulMax are hidden. For example, with SoulMax 2 and four cells,
                // only cells 0 and 1 appear.
                m_spiritCells[i].cacheGameObject.SetActive(p.dragon.UnitData.SoulMax > i);

                m_spiritCells[i].Index = i;

                if (p.dragon.UnitData.SoulMax > i)
                {
                    if (p.dragon.EquipSpirit.ContainsKey(i))
                    {
                        m_spiritCells[i].Show(p.dragon.EquipSpirit[i]);
                    }
                    else
                    {
                        // An unequipped slot that the dragon still has is shown as empty through
                        // Show(null).
                        m_spiritCells[i].Show(null);
                    }
                }
            }
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }
}

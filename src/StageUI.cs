/*
 * Singleton that tracks the current stage and drives the stage drop-down. Init sets the current
 * stage from an id, fills the menu items with the non-PVP stages in table order, sends selections
 * to ChangeStage, and lets the select button work only while Enabled. ChangeStage ignores unknown
 * or current ids, closes PVP when leaving it, notifies subscribers, and shows an entry popup for
 * elemental stages. EnterColosseum switches to the fixed colosseum stage and enters PVP.
 */
using UnityEngine;
using System;

/// <summary>
/// Stage selection: the drop-down lists the stages by id. Choosing one makes it current and raises
/// OnChangeStage, which the battle stage and the HUD follow.
/// </summary>
public class StageUI : UI_Singleton<StageUI>
{
    /// <summary>
    /// The stage id that EnterColosseum switches to.
    /// </summary>
    public const int COLOSSEUM_STAGE_ID = 1000;

    public dhUIDropDownMenu m_dropDownMenu;

    public StageData CurrentStageData;

    public event Action<StageData> OnChangeStage;

    bool m_enabled = true;

    /// <summary>
    /// While disabled the drop-down refuses a new choice.
    /// </summary>
    public bool Enabled
    {
        get { return m_enabled; }
        set { m_enabled = value; }
    }

    public void Init(int stageID)
    {
        CurrentStageData = StageTable.GetData(stageID);

        if (m_dropDownMenu)
        {
            int i = 0;
            foreach (StageData data in StageTable.Datas)
            {
                // PVP stages are skipped without using a menu slot, so the items stay packed. Once
                // the items run out, the rest of the table is skipped.
                if (data.isPVP || i >= m_dropDownMenu.m_items.Length)
                {
                    continue;
                }
                // A null item slot still uses up an index, so that stage is left out of the menu.
                if (m_dropDownMenu.m_items[i])
                {
                    m_dropDownMenu.m_items[i].Show(data.id, data.descript, m_dropDownMenu);
                }
                ++i;
            }
            m_dropDownMenu.setSelectCallback(ChangeStage);
            // The drop-down checks this before it accepts a selection.
            m_dropDownMenu.SelectButtonCallback = () => Enabled;
            if (CurrentStageData)
            {
                m_dropDownMenu.selectButton(CurrentStageData.id, CurrentStageData.descript);
            }
        }
    }

    public void ChangeStage(int stageID)
    {
        StageData data = StageTable.GetData(stageID);
        // Re-selecting the current stage does nothing and raises no event.
        if (!data || (CurrentStageData && CurrentStageData.id == stageID))
        {
            return;
        }
        // Leaving a PVP stage for a non-PVP one closes PVP first.
        if (CurrentStageData && CurrentStageData.isPVP && !data.isPVP)
        {
            DDUser.Instance.ClosePvp();
        }
        CurrentStageData = data;
        if (m_dropDownMenu && !data.isPVP)
        {
            // PVP stages are not in the menu, so the shown label stays as it was.
            m_dropDownMenu.setSelectString(data.descript);
        }
        if (OnChangeStage != null)
        {
            OnChangeStage(data);
        }
        if (data.UseElemental != Elemental.None)
        {
            // The sprite name is "attribute_" plus the lower-cased Elemental name plus "_on".
            PopupUI.ShowPopup(PopupType.StageEnterPopup, new StageEnterPopupData(data.descript, string.Format("attribute_{0}_on", data.UseElemental.ToString().ToLower())));
        }
    }

    public void EnterColosseum()
    {
        if (!Enabled)
        {
            return;
        }
        // If the colosseum is already the current stage, ChangeStage returns early but EnterPvp
        // still runs.
        ChangeStage(COLOSSEUM_STAGE_ID);
        DDUser.Instance.EnterPvp();
    }
}

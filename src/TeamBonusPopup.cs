/*
 * Lists every team buff table row in a list view, passing each cell its row and the id taken from
 * TeamBonusPopupData.
 */
using System;
using UnityEngine;

public class TeamBonusPopupData : PopupData
{
    public TeamBonusPopupData(int id)
    {
        this.id = id;
    }

    public int id { get; protected set; }
}

public class TeamBonusPopup : PopupUI
{
    public CUIListView m_ListView;

    /// <summary>
    /// Keeps its previous value, 0 at first, when the popup data is not TeamBonusPopupData.
    /// </summary>
    int m_selectID;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
    {
        var popup = popupData as TeamBonusPopupData;
        if (popup)
        {
            m_selectID = popup.id;
        }
        
        if (m_ListView != null)
        {
            m_ListView.OnUpdateItem = OnUpdateItem;
            m_ListView.OnGetItemCount = OnGetItemCount;
            m_ListView.Init();
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public void OnUpdateItem(int index, GameObject go)
    {
        var cell = go.GetComponent<TeamBonusCell>();
        if (cell)
        {
            // Row index maps straight to the table index, and OnGetItemCount returns the table
            // size, so rows follow table order.
            cell.Show(TeamBuffTable.Datas[index], m_selectID);
        }
    }

    public int OnGetItemCount()
    {
        return TeamBuffTable.Datas.Count;
    }
}

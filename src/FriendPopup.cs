/*
 * A tabbed friend popup: a toggle button group picks an index, and showLayer shows the matching
 * FriendLayer and hides all the others. Tab 1 first fetches the friend search list and clears its
 * layer; tab 2 first fetches the request list. Both show the layer only in the fetch callback,
 * whatever its success value. Any other index switches layers immediately.
 */
using System;
using UnityEngine;
using SA.Common.Pattern;

public class FriendPopup : PopupUI
{
    public dhToggleButtonsB m_menuButtons;

    public FriendLayer[] m_layers;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
    {
        if (m_menuButtons)
        {
            // Tab 0 is selected and its layer shown on open; the other layers are left in whatever
            // state they already had.
            m_menuButtons.SetSelectIndex(0);

            m_menuButtons.OnChange = (index) =>
            {
                if (1 == index)
                {
                    FriendManager.Instance.GetFriendSearchList((success) =>
                    {
                        // The search layer is cleared before it is shown so that results from an
                        // earlier search are not kept.
                        m_layers[index].Clear();
                        showLayer(index);
                    });
                }
                else if (2 == index)
                {
                    FriendManager.Instance.GetFriendRequestList((success) =>
                    {
                        showLayer(index);
                    });
                }
                else
                {
                    showLayer(index);
                }
            };
        }

        if (0 < m_layers.Length)
        {
            if (m_layers[0])
            {
                m_layers[0].Show();
            }
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    /// <summary>
    /// The index must be within m_layers, and every element must be assigned, because Show and Hide
    /// are called without null checks.
    /// </summary>
    void showLayer(int index)
    {
        for (int i = 0; i < m_layers.Length; ++i)
        {
            if (index == i)
            {
                m_layers[i].Show();
            }
            else
            {
                m_layers[i].Hide();
            }
        }
    }
}

/*
 * Opens the ranking popup on its first tab and wires the tab menu so only the chosen ranking layer
 * is visible. The first opening on a device is recorded once, through a PlayerPrefs flag and an
 * analytics first-time event.
 */
using System.Collections.Generic;
using UnityEngine;

public class RankingPopup : PopupUI
{
    public RankingCell m_myRankingCell;
    public UILabel m_timeLabel;
    public RankingLayer[] m_layers;

    [Header("Tab Menu")]
    public dhToggleButtonsB m_tabMenu;

    private List<Ranking> m_data = new List<Ranking>();
    public static string SAVE_FIRST_OPEN_RANKING_POPUP_KEY = "SaveFirstOpenRankingPopupKey";

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        // 첫 오픈 아디브릭스 로그
        if (!PlayerPrefs.HasKey(SAVE_FIRST_OPEN_RANKING_POPUP_KEY))
        {
            // The flag is written before the event is sent, so later openings skip both.
            PlayerPrefs.SetInt(SAVE_FIRST_OPEN_RANKING_POPUP_KEY, 1);
            IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("OpenFirstRankingPopup");
        }
        
        if(m_tabMenu)
        {
			m_tabMenu.SetSelectIndex (0); // 항상 유저 렝킹 표시
			// On each tab change the matching layer is shown one depth above the popup's lowest
			// depth, and every other layer is hidden.
			m_tabMenu.OnChange = (index) => 
			{
                Debug.Log(index);
				for(int i = 0; i < m_layers.Length; i++)
				{
					if(i == index)
						m_layers[i].Show(LowDepth + 1);
					else
						m_layers[i].Hide();
				}
			};
        }
        // Layer 0 is also shown directly, because SetSelectIndex(0) runs before OnChange is
        // assigned and so cannot reach this handler.
        if (0 < m_layers.Length && m_layers[0])
            m_layers[0].Show(LowDepth + 1);

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }
}

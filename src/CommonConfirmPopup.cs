/*
 * Generic confirmation popup filled from CommonConfirmPopupData: title, description, button
 * captions and which buttons show, by Type. The ok and cancel actions go through to the base
 * SetPopupInfo.
 */
using UnityEngine;

public class CommonConfirmPopup : PopupUI
{
	public enum Type
    {
        YesNo,
        Confirm,
		None
    }

    public UILabel m_titleLabel;
    public UILabel m_descLabel;
    public UILabel m_okLabel;
    public UILabel m_noLabel;
    public GameObject m_okObject;
    public GameObject m_noObject;
    public UIGrid m_menuGrid;

	public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
		CommonConfirmPopupData confirm = popupData as CommonConfirmPopupData;

        if(confirm)
        {
            if(m_titleLabel)
            {
                m_titleLabel.text = confirm.title;
            }

            if(m_descLabel)
            {
                m_descLabel.text = confirm.desc;
            }

            if(m_okLabel)
            {
                m_okLabel.text = confirm.okText;
            }

            if(m_noLabel)
            {
                m_noLabel.text = confirm.noText;
            }

            // The ok button shows for YesNo and Confirm, the no button only for YesNo, and None
            // hides both; the grid then repositions whichever buttons remain visible.
            if(m_okObject)
            {
                m_okObject.SetActive(Type.Confirm == confirm.type || Type.YesNo == confirm.type);
            }

            if(m_noObject)
            {
                m_noObject.SetActive(Type.Confirm != confirm.type && Type.YesNo == confirm.type);
            }

            if(m_menuGrid)
            {
                m_menuGrid.Reposition();
            }
        }

		base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }
}

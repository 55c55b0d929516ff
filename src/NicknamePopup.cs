/*
 * Takes a typed name and posts it to the server. The flag m_isPosting blocks a second post while
 * one is pending. The flag is cleared when the reply arrives, whatever the reply says, so a
 * refused name can be tried again.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// New accounts choose a name here. An empty name is refused; a name the server accepts closes
/// the popup and runs the finished callback of NicknamePopupData.
/// </summary>
public class NicknamePopup : PopupUI
{
    public UIInput m_input;
    public UILabel m_warnLabel;

    NicknamePopupData m_popupData;
    bool m_isPosting;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        m_popupData = popupData as NicknamePopupData;
        if (m_warnLabel)
        {
            m_warnLabel.text = string.Empty;
        }
        // This is set before the base setup runs, so the popup is configured not to close on the
        // back button.
        isAndroidBackButtonClose = false;
        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public void onClickConfirm()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());

        string name = m_input ? m_input.value : null;
        // A name made only of spaces counts as empty. For example, "   " trims to nothing, so the
        // warning shows and nothing is posted.
        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(name.Trim()))
        {
            if (m_warnLabel)
            {
                m_warnLabel.text = LangPack.Get("NicknameEmpty");
            }
            return;
        }

        // The pending check comes after validation, so an empty name still shows its warning while
        // a post is in flight.
        if (m_isPosting)
        {
            return;
        }
        m_isPosting = true;

        // The trimmed name is what gets sent, so " abc " is stored as "abc".
        SA.Common.Pattern.Singleton<DDWWW>.Instance.Post(Config.URL_USER_NICKNAME
            , new Dictionary<string, object>() { { "fullName", name.Trim() } }
            , (DDWWW.HttpStatus httpStatus, JSONObject data) =>
            {
                m_isPosting = false;
                // When the server refuses the name, the popup stays open and shows no message. The
                // flag is already cleared, so confirming again posts again.
                if (data.GetInt("success") == 1)
                {
                    HideUI();
                    if (m_popupData && m_popupData.finishedCallback != null)
                    {
                        m_popupData.finishedCallback();
                    }
                }
            }, true);
    }
}

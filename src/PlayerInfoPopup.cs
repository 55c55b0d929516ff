/*
 * Fills the popup's labels from DDUser and from the record in PlayerInfoPopupData, then hands over
 * to the base setup.
 */
using UnityEngine;

/// <summary>
/// The player's name, level and play record (URL_GET_RECORD's record), one label per record key.
/// </summary>
public class PlayerInfoPopup : PopupUI
{
    /// <summary>
    /// The order matters: the i-th key fills m_recordLabels[i], and its format text is looked up in
    /// LangPack as Record_{key}.
    /// </summary>
    public static string[] RECORD_KEYS = { "totalWave", "maxEnchant", "pvpWinCount", "pvpLoseCount", "dragonCount" };

    public UILabel m_nameLabel;
    public UILabel m_levelLabel;
    public UILabel[] m_recordLabels;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        if (m_nameLabel)
        {
            m_nameLabel.text = DDUser.Instance.NickName;
        }

        if (m_levelLabel)
        {
            m_levelLabel.text = string.Format("Lv.{0}", DDUser.Instance.Level);
        }

        PlayerInfoPopupData data = popupData as PlayerInfoPopupData;
        // Without data or a record, the record labels keep their prefab text.
        if (data && data.record != null)
        {
            // The loop stops at the shorter of keys and labels. With three labels, only totalWave,
            // maxEnchant and pvpWinCount are shown.
            for (int i = 0; i < RECORD_KEYS.Length && i < m_recordLabels.Length; i++)
            {
                if (m_recordLabels[i])
                {
                    m_recordLabels[i].text = string.Format(LangPack.Get(string.Format("Record_{0}", RECORD_KEYS[i])), data.record.GetInt(RECORD_KEYS[i]));
                }
            }
        }
        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }
}

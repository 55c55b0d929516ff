/*
 * Fills the HUD header from DDUser. Init sets name and level, hides the PvP part and shows power.
 * ShowPVP, HidePVP and SetWinningStreak drive the PvP part afterwards.
 */
using UnityEngine;

/// <summary>
/// Player header of the HUD: name, level and team power; in PvP it shows the winning streak.
/// </summary>
public class PlayerUI : MonoBehaviour
{
    public UILabel m_nameLabel;
    public UILabel m_levelLabel;
    public UILabel m_powerLabel;
    public GameObject m_pvpObject;
    public UILabel m_winningStreakLabel;

    public void Init()
    {
        if (m_nameLabel) m_nameLabel.text = DDUser.Instance.NickName;
        if (m_levelLabel) m_levelLabel.text = string.Format("LV.{0}", DDUser.Instance.Level);
        // Init always starts with the PvP part hidden, so ShowPVP must be called after it.
        HidePVP();
        UpdatePower();
    }

    public void UpdatePower()
    {
        if (m_powerLabel)
        {
            // Power is truncated to an int and grouped in thousands. For example, 12345.7 shows as
            // 12,345, using the culture's separator.
            m_powerLabel.text = string.Format("{0:#,0}", (int)DDUser.Instance.GetDispositionDragonsPower);
        }
    }

    public void ShowPVP(bool isEnemy)
    {
        if (m_pvpObject) m_pvpObject.SetActive(true);
        // The streak label shows only on the player's own header and is hidden on the enemy's.
        if (m_winningStreakLabel) m_winningStreakLabel.cachedGameObject.SetActive(!isEnemy);
    }

    public void HidePVP()
    {
        if (m_pvpObject) m_pvpObject.SetActive(false);
    }

    public void onClickSetting()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        PopupUI.ShowPopup(PopupType.SettingPopup);
    }

    public void SetWinningStreak(int count)
    {
        if (m_winningStreakLabel) m_winningStreakLabel.text = string.Format("{0}", count);
    }
}

/*
 * Joins a PvP room named by the text in m_label, and closes the popup when the reply arrives,
 * whatever its result.
 */
using UnityEngine;

public class ColosseumJoinPopup : PopupUI
{
	public UILabel m_label;

    public void onClick()
    {
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());

        if (m_label)
        {
            UI_Singleton<PvpUI>.Instance.JoinRoom(m_label.text, (bool success)=> 
			{
				HideUI();
			});
        }
    }
}

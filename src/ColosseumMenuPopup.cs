/*
 * PvP menu button handlers for random match, friendly match, create room, join room and ranking.
 * Each handler plays the button sound, then hands off to the PvpUI singleton or opens another
 * popup. The menu is hidden only on a successful search or a successful room creation.
 */
using UnityEngine;

public class ColosseumMenuPopup : PopupUI
{
	public GameObject m_friendlyButtonObject;
	public GameObject m_friendlyObject;

    public void onClickRandomMatch()
    {
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());

		// With a positive current tutorial id it searches straight away with no betting; otherwise
		// it opens the betting entry popup first.
		if(0 < TutorialManager.Instance.CurrentTutorialID)
        {
            UI_Singleton<PvpUI>.Instance.Search(BettingType.None, 0, (bool success)=>
            {
                if (success)
				{
					UI_Singleton<PvpUI>.Instance.HideMenuPopup();
				}
            });
        }
        else
        {
            ShowPopup(PopupType.BettingEnterPopup);
        }
    }

    public void onClickFriendlyMatch()
	{
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());

		Debug.Log("onClickFriendlyMatch");

		// Replaces the friendly match button with the create and join options.
		if(m_friendlyButtonObject)
		{
			m_friendlyButtonObject.SetActive(false);
		}

		if(m_friendlyObject)
		{
			m_friendlyObject.SetActive(true);
		}
	}

	public void onClickCreateRoom()
	{
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());

		Debug.Log("onClickCreateRoom");

        UI_Singleton<PvpUI>.Instance.CreateRoom((bool success)=> 
		{
			if(success)
			{
				UI_Singleton<PvpUI>.Instance.HideMenuPopup();
			}
		});
	}

	public void onClickJoinRoom()
	{
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());

		Debug.Log("onClickJoinRoom");

        // The join popup opens only when ValidDispositionDragons returns true.
        if(UI_Singleton<PvpUI>.Instance.ValidDispositionDragons())
        {
			PopupUI.ShowPopup(PopupType.ColosseumJoinPopup);
        }
	}

    public void onClickRanking()
    {
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());

        DDUser.Instance.ShowRankingPopup();
    }
}

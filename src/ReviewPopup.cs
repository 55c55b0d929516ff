/*
 * Prompts the player for a store review. A click posts to the review endpoint, and on a success
 * response plays a one-shot effect that closes the popup when it finishes, then opens the
 * platform's store page.
 */
using UnityEngine;

public class ReviewPopup : PopupUI
{
    public Spine.Unity.SkeletonAnimation m_effectSpine;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        // The effect is drawn one depth above the popup's lowest depth so it appears over the
        // popup.
        if(m_effectSpine)
            Util.SetSpineDepth(m_effectSpine, LowDepth + 1);
        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public void onClickReview()
    {
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);
        SA.Common.Pattern.Singleton<DDWWW>.Instance.Post(Config.URL_REVIEW, null, (httpStatus, data) => {
            // Only success == 1 triggers anything; any other response leaves the popup open.
            if (data.GetInt("success") == 1)
            {
                if (m_effectSpine)
                {
                    m_effectSpine.gameObject.SetActive(true);
                    m_effectSpine.Initialize(true);
                    m_effectSpine.state.SetAnimation(0, "login_bonus", false);
                    // HideUI runs only when the animation completes, so without an assigned effect
                    // this path does not close the popup.
                    m_effectSpine.state.Complete += (trackEntry) =>
                    {
                        HideUI();
                    };
                }

                // Only iOS and Android open a URL, and each URL is read from the language pack.
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                    Application.OpenURL(LangPack.Get("ReviewURLIos"));
                else if (Application.platform == RuntimePlatform.Android)
                    Application.OpenURL(LangPack.Get("ReviewURLAndroid"));
            }
        }, true);
    }
}

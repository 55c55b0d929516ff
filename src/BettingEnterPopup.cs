/// <summary>
/// Entry to a random colosseum match; the match starts without a bet.
/// </summary>
public class BettingEnterPopup : PopupUI
{
    public void onClickEnter()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());

        UI_Singleton<PvpUI>.Instance.Search(BettingType.None, 0, (bool success) =>
        {
            if (success)
            {
                HideUI();
                UI_Singleton<PvpUI>.Instance.HideMenuPopup();
            }
        });
    }
}

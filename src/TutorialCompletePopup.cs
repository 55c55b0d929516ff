/// <summary>
/// Shown once at the end of the tutorial; closing it lets the opener go on through
/// onDestoryCallback.
/// </summary>
public class TutorialCompletePopup : PopupUI
{
    public void onClickClose()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        HideUI();
    }
}

/// <summary>
/// Entry to a random colosseum match, without a bet or with a bet of gold or diamonds; a stake the
/// player can't pay is refused with the shop offer.
/// </summary>
public class BettingEnterPopup : PopupUI
{
    public UILabel m_goldStakeLabel;
    public UILabel m_diamondStakeLabel;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        // These labels read the same BETTING_STAKES entries that enter() checks, so the price
        // shown matches the price checked. A stake of 1000 shows as 1,000.
        if (m_goldStakeLabel)
        {
            m_goldStakeLabel.text = Config.BETTING_STAKES[(int)BettingType.Gold].ToString("#,0");
        }
        if (m_diamondStakeLabel)
        {
            m_diamondStakeLabel.text = Config.BETTING_STAKES[(int)BettingType.Diamond].ToString("#,0");
        }
        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public void onClickEnter()
    {
        // A plain entry uses BettingType.None, whose stake entry is 0.
        enter(BettingType.None);
    }

    public void onClickBetGold()
    {
        enter(BettingType.Gold);
    }

    public void onClickBetDiamond()
    {
        enter(BettingType.Diamond);
    }

    void enter(BettingType bettingType)
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());

        // The stake is looked up by the enum's integer value, so the order of BettingType must
        // match the order of BETTING_STAKES.
        int stake = Config.BETTING_STAKES[(int)bettingType];
        bool gold = bettingType == BettingType.Gold;
        // Only Gold is checked against gold. Diamond and None are checked against Cash, so for
        // None this compares the diamond balance with 0.
        if ((gold ? Wealth.Instance.Gold : Wealth.Instance.Cash) < stake)
        {
            SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_fail.ToString(), false);
            CommonConfirmPopupData data = new CommonConfirmPopupData(LangPack.Get("Notice"), LangPack.Get(gold ? "LackGoldDesc" : "LackDiaDesc"), LangPack.Get("GotoShop"), LangPack.Get("Cancel"), CommonConfirmPopup.Type.YesNo);
            // The OK action opens the shop on the tab for the missing currency. Cancel only closes
            // the confirm popup.
            PopupUI.ShowPopup(PopupType.CommonConfirmPopup, data, delegate
            {
                DDUser.ShowShopPopup(new ShopPopupData(gold ? ShopPopup.ShopTabMenu.Gold : ShopPopup.ShopTabMenu.Dia));
            }, null);
            return;
        }

        // Search gets the bet type and the stake. The popup and the PvP menu close only when it
        // reports success, so after a failed search the player stays here and can try again.
        UI_Singleton<PvpUI>.Instance.Search(bettingType, stake, (bool success) =>
        {
            if (success)
            {
                HideUI();
                UI_Singleton<PvpUI>.Instance.HideMenuPopup();
            }
        });
    }
}

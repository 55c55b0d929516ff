/// <summary>
/// A package row of the shop; a tap opens the package's info popup, where it is bought.
/// </summary>
public class ShopPackageCell : AbstractShopCell
{
    public override void onClick()
    {
        base.onClick();
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        if (Data)
        {
            ShopPopup.ShowPackageInfoPopup(Data, null);
        }
    }
}

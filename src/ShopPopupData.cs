/// <summary>
/// The tab the shop opens on.
/// </summary>
public class ShopPopupData : PopupData
{
	public ShopPopup.ShopTabMenu tab;

	public ShopPopupData(ShopPopup.ShopTabMenu tab)
	{
		this.tab = tab;
	}
}

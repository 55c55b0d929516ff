/// <summary>
/// Texts and price of a purchase to confirm.
/// </summary>
public class PurchaseConfirmPopupData : PopupData
{
	public string title;
	public string desc;
	public int price;
	public PriceType priceType;

	public PurchaseConfirmPopupData(string title, string desc, int price, PriceType priceType)
	{
		this.title = title;
		this.desc = desc;
		this.price = price;
		this.priceType = priceType;
	}
}

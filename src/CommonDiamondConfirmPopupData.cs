/// <summary>
/// Payload for a priced confirmation: price type, amount, description, OK caption and tip. All are
/// set once by the constructor, and the protected setters leave only subclasses able to change
/// them.
/// </summary>
public class CommonDiamondConfirmPopupData : PopupData
{
    public CommonDiamondConfirmPopupData(PriceType priceType, string desc, string okString, int price, string tip)
    {
        this.priceType = priceType;
        this.desc = desc;
        this.okString = okString;
        this.price = price;
        this.tip = tip;
    }

    public PriceType priceType
    {
        get;
        protected set;
    }

    public string desc
    {
        get;
        protected set;
    }

    public string okString
    {
        get;
        protected set;
    }

    public string tip
    {
        get;
        protected set;
    }

    public int price
    {
        get;
        protected set;
    }
}

/// <summary>
/// Currency of a purchase; picks the confirm popup's price icon.
/// </summary>
public enum PriceType
{
	gold,
	diamond,
}

public enum BettingType
{
	None,
}

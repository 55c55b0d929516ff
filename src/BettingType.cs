/// <summary>
/// The kind of bet for a colosseum entry; its integer value indexes Config.BETTING_STAKES.
/// </summary>
public enum BettingType
{
	None,
	Gold,
	Diamond,
}

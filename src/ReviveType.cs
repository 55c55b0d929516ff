/// <summary>
/// Revive options by what they use: diamond, scroll, gold or time.
/// </summary>
public enum ReviveType
{
	diamond,
	scroll,
	gold,
	time,
}

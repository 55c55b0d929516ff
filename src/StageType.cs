/// <summary>
/// Stage kinds: None, Normal, Gold and Infinity.
/// </summary>
public enum StageType
{
	None,
	Normal,
	Gold,
	Infinity,
}

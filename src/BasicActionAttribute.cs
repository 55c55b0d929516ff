/// <summary>
/// Flags for a basic action: Drain and percent.
/// </summary>
public enum BasicActionAttribute
{
	Drain,
	percent,
}

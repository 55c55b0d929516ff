/// <summary>
/// Device platforms: Android or iOS.
/// </summary>
public enum osType
{
	android,
	ios,
}

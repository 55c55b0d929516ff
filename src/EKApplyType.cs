/// <summary>
/// Apply modes Time, HitCount and Turn; Time is the default value.
/// </summary>
public enum EKApplyType
{
	Time,
	HitCount,
	Turn,
}

/// <summary>
/// Ways of choosing a target; Random is the only value.
/// </summary>
public enum EKTargetType
{
	Random,
}

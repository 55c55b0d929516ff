/// <summary>
/// Target groups; Enemy is the only value.
/// </summary>
public enum EKTargetGroup
{
	Enemy,
}

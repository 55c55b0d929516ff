/// <summary>
/// Kinds of action; None comes first, so it is the default value.
/// </summary>
public enum EKActionType
{
	None,
	Attack,
	Heal,
	Buff,
	Debuff,
	RemoveBuff,
	RemoveDebuff,
	Param,
}

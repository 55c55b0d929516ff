/// <summary>
/// Battle event states, from attacking and the kinds of hit to HP change and death.
/// </summary>
public enum BattleStatus
{
	Attacking,
	Hitted,
	CriHitted,
	MultiHitted,
	Skill,
	ChangeHP,
	Dead,
}

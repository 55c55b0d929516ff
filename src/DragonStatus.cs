/// <summary>
/// Dragon stat kinds; Max and None come after the eleven stat values.
/// </summary>
public enum DragonStatus
{
	HP,
	Attack,
	Defence,
	AttackSpeed,
	Critical,
	CriDamage,
	Accuracy,
	Evasion,
	SkillActicationChance,
	FixedDamage,
	SkillDamage,
	Max,
	None,
}

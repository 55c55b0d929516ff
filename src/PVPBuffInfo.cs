/// <summary>
/// Personal buffs of one PvP side, in the order the record lists them.
/// </summary>
public struct PVPBuffInfo
{
	public float HP;
	public float Attack;
	public float Defence;
	public float Evasion;
	public float Accuracy;
	public float SkillActicationChance;
	public float AttackSpeed;
	public float FixedDamage;
	public float EnchantRate;
	public float Gold;
	public float Exp;
	public float Capture;
}

/// <summary>
/// Status effects as flags; an action row may carry several (one column per name, lower case).
/// </summary>
[System.Flags]
public enum EKUnitStatusType
{
	None = 0,
	atk_up = 1 << 0,
	atk_down = 1 << 1,
	def_up = 1 << 2,
	def_down = 1 << 3,
	acc_up = 1 << 4,
	acc_down = 1 << 5,
	evasion_up = 1 << 6,
	evasion_down = 1 << 7,
	skillactication_up = 1 << 8,
	skillactication_down = 1 << 9,
	fixeddamage_up = 1 << 10,
	fixeddamage_down = 1 << 11,
	speed_up = 1 << 12,
	speed_down = 1 << 13,
	stun = 1 << 14,
	posion = 1 << 15,
	hp_up = 1 << 16,
}

/*
 * Names the animation states a battle unit can play, including flying and two skills.
 */
namespace Lorneren
{
	public enum BattleUnitAnimationType
	{
		idle,
		walk,
		attack,
		attack_fly,
		hit,
		tired,
		fly_start,
		fly,
		fly_end,
		skill_1,
		skill_2,
	}
}

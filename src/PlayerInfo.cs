using System.Collections.Generic;

/// <summary>
/// One side of a PvP record: the player's profile and the dragons, enchants and spirits of the team.
/// </summary>
public struct PlayerInfo
{
	public string nickName;
	public int userLevel;
	public int tier;
	public double teamPower;
	public int totalHP;
	public int winningStreak;
	public int[] equipUnit;
	public int[] equipUnitEnchant;
	public List<List<int>> equipSoul;
}

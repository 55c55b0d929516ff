/// <summary>
/// Team buff ids of one PvP side; null when the side has none.
/// </summary>
public struct PVPTeamBuffInfo
{
	public int[] teamBuffIDs;
}

/// <summary>
/// Outcome of a PvP match as the record gives it: result, score and rank before and after, rewards.
/// </summary>
public struct PVPResultInfo
{
	public Lorneren.PVPResult pvpResult;
	public int prevScore;
	public int currentScore;
	public int prevRank;
	public int currentRank;
	public Lorneren.RewardInfo[] rewardInfos;
}

namespace Lorneren
{
	/// <summary>
	/// One reward line. rewardType 0 is gold, 1 diamonds, 2 an item identified by rewardID.
	/// A struct, so the reward arrays of RecordManager can be filled element by element.
	/// </summary>
	public struct RewardInfo
	{
		public int rewardType;
		public int rewardID;
		public int rewardQuantity;
	}
}

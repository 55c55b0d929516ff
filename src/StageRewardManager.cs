using System.Collections.Generic;

/// <summary>
/// Adds up what a dungeon or tower run has earned so far, from the "reward" part of each battle info
/// (gold, diamond and items the server granted for the last wave); the result popups read the totals.
/// </summary>
public class StageRewardManager
{
	private static StageRewardManager s_instance;
	public static StageRewardManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new StageRewardManager();
			}
			return s_instance;
		}
	}

	private Dictionary<int, int> m_totalItems = new Dictionary<int, int>();

	public int TotalGold { get; private set; }
	public int TotalDiamond { get; private set; }

	public IEnumerable<KeyValuePair<int, int>> TotalItems
	{
		get { return m_totalItems; }
	}

	public void Clear()
	{
		TotalGold = 0;
		TotalDiamond = 0;
		m_totalItems.Clear();
	}

	public void SetCurrentBattleInfo(JSONObject battleInfo)
	{
		if (battleInfo == null || battleInfo.Get("reward") == null)
		{
			return;
		}

		JSONObject reward = battleInfo.GetJSONObject("reward");
		TotalGold += reward.GetInt("gold", 0);
		TotalDiamond += reward.GetInt("diamond", 0);

		if (reward.Get("items") != null)
		{
			List<JSONObject> items = reward.GetJSONList("items");
			for (int i = 0; i < items.Count; i++)
			{
				int itemId = items[i].GetInt("itemId");
				int count = items[i].GetInt("count", 1);
				if (m_totalItems.ContainsKey(itemId))
				{
					m_totalItems[itemId] += count;
				}
				else
				{
					m_totalItems.Add(itemId, count);
				}
			}
		}
	}
}

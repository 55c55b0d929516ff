using System.Collections.Generic;

/// <summary>
/// The collection to show, and whether team bonuses are shown with it.
/// </summary>
public class CollectionPopupData : PopupData
{
	public Dictionary<int, DragonCollect> Data;
	public bool isTeamBonus;

	public CollectionPopupData(Dictionary<int, DragonCollect> data, bool isTeamBonus)
	{
		this.Data = data;
		this.isTeamBonus = isTeamBonus;
	}
}

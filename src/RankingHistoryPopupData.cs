/// <summary>
/// The ranking history reply.
/// </summary>
public class RankingHistoryPopupData : PopupData
{
	public JSONObject json;

	public RankingHistoryPopupData(JSONObject json)
	{
		this.json = json;
	}
}

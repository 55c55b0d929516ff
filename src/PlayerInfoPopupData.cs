/// <summary>
/// The player's record as URL_GET_RECORD returns it.
/// </summary>
public class PlayerInfoPopupData : PopupData
{
	public JSONObject record;

	public PlayerInfoPopupData(JSONObject record)
	{
		this.record = record;
	}
}

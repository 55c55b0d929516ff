/// <summary>
/// The advertisement the confirm popup offers to play.
/// </summary>
public class AdvertisementConfirmPopupData : PopupData
{
	public AdvertisementData data;

	public AdvertisementConfirmPopupData(AdvertisementData data)
	{
		this.data = data;
	}
}

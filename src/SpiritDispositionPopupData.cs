/// <summary>
/// The dragon whose spirit slots are edited, and the detail popup to refresh afterwards.
/// </summary>
public class SpiritDispositionPopupData : PopupData
{
	public Unit dragon;
	public DragonDetailInfoPopup detailPopup;

	public SpiritDispositionPopupData(Unit dragon, DragonDetailInfoPopup detailPopup)
	{
		this.dragon = dragon;
		this.detailPopup = detailPopup;
	}
}

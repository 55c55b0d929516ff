/// <summary>
/// The spirit whose enchant points are raised.
/// </summary>
public class SpiritEnchantPointPopupData : PopupData
{
	public Spirit spirit;

	public SpiritEnchantPointPopupData(Spirit spirit)
	{
		this.spirit = spirit;
	}
}

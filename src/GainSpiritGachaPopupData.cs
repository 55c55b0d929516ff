using System.Collections.Generic;

/// <summary>
/// The spirits a gacha gave.
/// </summary>
public class GainSpiritGachaPopupData : PopupData
{
	public List<Spirit> list;

	public GainSpiritGachaPopupData(List<Spirit> list)
	{
		this.list = list;
	}
}

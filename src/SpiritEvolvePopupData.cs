/*
 * Holds a spirit and a popup reference, both set by its constructor, as popup data.
 */
using UnityEngine;
using SA.Common.Animation;
using SA.Common.Pattern;


public class SpiritEvolvePopupData : PopupData
{
	public Spirit spirit;
	public PopupUI popup;
	
	public SpiritEvolvePopupData (Spirit sp, PopupUI popup)
	{
		spirit							= sp;
		this.popup						= popup;
	}
}

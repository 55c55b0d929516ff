/*
 * Data holders passed to popups: each constructor stores the item, inventory entry or finish
 * callback that the popup's SetPopupInfo reads after casting.
 */
using UnityEngine;
using System;

public class ItemCombinePopupData : PopupData
{
	public Item item;

	public ItemCombinePopupData( Item item )
	{
		this.item = item;
	}
}

public class ItemDetailInfoPopupData : PopupData
{
	public InventoryData inventoryData;

	public ItemDetailInfoPopupData( InventoryData inventoryData )
	{
		this.inventoryData = inventoryData;
	}
}

public class NicknamePopupData : PopupData
{
	public Action finishedCallback;

	public NicknamePopupData( Action finishedCallback )
	{
		this.finishedCallback = finishedCallback;
	}
}

/*
 * Shows the details of one inventory item, such as icon, background, name, value, description and
 * owned count, and chooses which action buttons appear. The combine button appears for items with
 * a recipe or a combine target, and its click hides this popup and opens the craft or the combine
 * popup by the same order of checks used for its label. The all-use button appears for four
 * consumable types and uses the whole stack at once. The menu grid is repositioned after the
 * buttons are toggled so the layout matches the visible ones.
 */
using UnityEngine;

public class ItemDetailInfoPopup : PopupUI
{
	public UILabel      m_itemNameLabel;
	public UILabel      m_descLabel;
	public UILabel      m_holdCountLabel;
	public UILabel      m_itemValueLabel;
	public UISprite     m_iconSprite;
	public UISprite     m_bgSprite;
	public dhUIButton	m_combineButton;

	public UIGrid        m_menuGrid;

	public GameObject    m_allUseObject;

	ItemDetailInfoPopupData m_popupData = null;

	public override void SetPopupInfo( PopupType popupType, PopupData popupData, System.Action okAction = null,
									   System.Action cancelAction = null, object param = null)
	{
		ItemDetailInfoPopupData data = popupData as ItemDetailInfoPopupData;
		m_popupData = data;
		if( data )
		{
			if( m_iconSprite )
			{
				m_iconSprite.spriteName = data.inventoryData.Data.Data.IconFileName;
				// The icon is resized to its atlas sprite before its height is read for
				// positioning.
				m_iconSprite.width = m_iconSprite.GetAtlasSprite().width;
				m_iconSprite.height = m_iconSprite.GetAtlasSprite().height;

				Vector3 localPosition = m_iconSprite.cachedTransform.localPosition;
				// Tall icons sit lower: a height of 120 puts the icon at y 77, and 100 or less at
				// y 92.
				localPosition.y = 100 < m_iconSprite.height ? 77 : 92;
				m_iconSprite.cachedTransform.localPosition = localPosition;
			}
			if( m_bgSprite )
			{
				m_bgSprite.cachedGameObject.SetActive( 1 < data.inventoryData.Data.Data.BGFileName.Length );
				if( m_bgSprite.cachedGameObject.activeSelf )
				{
					m_bgSprite.spriteName = data.inventoryData.Data.Data.BGFileName;
					m_bgSprite.width = m_bgSprite.GetAtlasSprite().width;
					m_bgSprite.height = m_bgSprite.GetAtlasSprite().height;
				}
				if( m_iconSprite )
				{
					// The background copies the icon position set above so the two stay aligned.
					m_bgSprite.cachedTransform.localPosition = m_iconSprite.cachedTransform.localPosition;
				}
			}
			if( m_itemNameLabel )
			{
				m_itemNameLabel.text = data.inventoryData.Data.Data.name;
			}
			if( m_itemValueLabel )
			{
				InventoryObject io = data.inventoryData.Item;
				// The value label is shown only for items with a buff type and a positive value,
				// using the same "+{0}" or "{0}%" format as the combine popup.
				m_itemValueLabel.cachedGameObject.SetActive( io && io.ItemData.BuffType != null && 0.0f < io.ItemData.Value );
				if( m_itemValueLabel.cachedGameObject.activeSelf )
				{
					m_itemValueLabel.text = string.Format( io.ItemData.unit == ItemData.Unit.Fixed ? "+{0}" : "{0}%", io.ItemData.Value );
				}
			}
			if( m_descLabel )
			{
				m_descLabel.text = data.inventoryData.Data.Data.descript;
			}
			if( m_holdCountLabel )
			{
				m_holdCountLabel.text = string.Format( "{0}", DDUser.Instance.GetInventoryDataCount( InventoryObject.Type.Item, data.inventoryData.Data.Data.id ) );
			}
		}

		if( m_combineButton )
		{
			// Shown when the item has a recipe or a combine target.
			m_combineButton.cacheGameObject.SetActive( data && (0 < data.inventoryData.Item.ItemData.CombinePossibleItem || 0 < data.inventoryData.Item.ItemData.RecipeID) );
			if( m_combineButton.cacheGameObject.activeSelf )
			{
				// RecipeID is checked first, so an item with both shows "Produce", matching the
				// order used in onClickCombine.
				if( 0 < data.inventoryData.Item.ItemData.RecipeID )
				{
					m_combineButton.m_valueLabel.text = LangPack.Get( "Produce" );
				}
				else if( 0 < data.inventoryData.Item.ItemData.CombinePossibleItem )
				{
					m_combineButton.m_valueLabel.text = LangPack.Get( "Combine" );
				}
			}
		}
		if( m_allUseObject )
		{
			// All-use appears only for dragon eggs, gacha charms, soul tickets and lucky boxes.
			m_allUseObject.SetActive( data &&
									  ( data.inventoryData.Item.ItemData.itemType == ItemType.DragonEgg ||
									  data.inventoryData.Item.ItemData.itemType == ItemType.GatchaCharm ||
									  data.inventoryData.Item.ItemData.itemType == ItemType.SoulTicket ||
									  data.inventoryData.Item.ItemData.itemType == ItemType.LuckyBox ) );
		}
		if( m_menuGrid )
		{
			// Runs after every button toggle so the grid lays out only the active children.
			m_menuGrid.Reposition();
		}
		base.SetPopupInfo( popupType, popupData, okAction, cancelAction, param );
	}

	public void onClickBuy()
	{
		SoundManager.instance.PlayUISound( SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString() );
		Debug.Log( "onClickBuy" );
	}
	public void onClickCombine()
	{
		SoundManager.instance.PlayUISound( SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString() );
		Debug.Log( "onClickCombine" );
		if( m_popupData && m_popupData.inventoryData )
		{
			// This popup hides before the next one opens, so only one of them is visible.
			HideUI();
			if( 0 < m_popupData.inventoryData.Item.ItemData.RecipeID )
			{
				DragonCraftPopupData popupData = new DragonCraftPopupData( m_popupData.inventoryData.Item );
				PopupUI.ShowPopup( PopupType.DragonCraftPopup, popupData );
			}
			else if( 0 < m_popupData.inventoryData.Item.ItemData.CombinePossibleItem )
			{
				ItemCombinePopupData popupData = new ItemCombinePopupData( m_popupData.inventoryData.Item );
				PopupUI.ShowPopup( PopupType.ItemCombinePopup, popupData );
			}
		}
	}
	public void onClickAllUse()
	{
		SoundManager.instance.PlayUISound( SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString() );
		Debug.Log( "onClickAllUse" );
		if( m_popupData && m_popupData.inventoryData )
		{
			// Uses the item's full count in one call; the popup closes only if the callback
			// receives non-null item data.
			m_popupData.inventoryData.Item.Use( m_popupData.inventoryData.Item.count, delegate ( ItemData itemData )
			{
				if( itemData != null )
				{
					HideUI();
				}
			});
		}
	}
}

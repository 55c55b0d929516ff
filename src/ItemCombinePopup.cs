/*
 * Shows one combination recipe: the target item that the popup's item can combine into, the
 * material it needs, the owned count and the gold price. Refresh recomputes every label and button
 * state, plus two flags (m_lackWealth and m_touchEnalbed) that combine reads as its guards. A
 * combine request locks input, posts to the server and, on a successful reply, plays a ready
 * effect whose completion shows the success or fail effect, fills the result slot and refreshes.
 * The ad path first plays an ad and then runs the same combine with viewAd set.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class ItemCombinePopup : PopupUI
{
	public UISprite		m_materialIconSprite;
	public UISprite		m_materialBGSprite;
	public UISprite     m_resultIconSprite;
	public UISprite     m_resultBGSprite;
	public UILabel		m_materialNameLabel;
	public UILabel		m_materialCountLabel;
	public UILabel		m_materialValueLabel;
	public UILabel      m_priceLabel;
	public UILabel      m_resultNameLabel;
	public UILabel      m_resultValueLabel;
	public dhUIButton	m_combineButton;

	public AlignTools   m_alignTools;
	public GameObject   m_emptyObject;

	public SkeletonAnimation m_readyEffectSpine;
	public SkeletonAnimation m_resultEffectSpine;
	public SkeletonAnimation m_resultFailEffectSpine;

	public Collider2D   m_buttonCollider;

	public Transform    m_menuTrans;

	[Header( "AD" )]
	public dhUIButton   m_adCombineButton;
	public GameObject   m_adInfoObject;
	public GameObject   m_adObject;

	/// <summary>
	/// Kept so Refresh and combine can re-read the source item after SetPopupInfo returns.
	/// </summary>
	ItemCombinePopupData m_popupData = null;
	/// <summary>
	/// Ad limit settings and the user's view record, both looked up by the combine ad id in
	/// SetPopupInfo; Refresh compares limitCount with viewCount.
	/// </summary>
	AdvertisementData    m_adData    = null;
	Lorneren.Advertisement m_advertisement;

	/// <summary>
	/// Set by Refresh when gold is below the price; combine then offers the shop instead of
	/// posting.
	/// </summary>
	bool m_lackWealth = false;
	/// <summary>
	/// True only when enough material is held and no combine reply is pending; combine does nothing
	/// while it is false.
	/// </summary>
	bool m_touchEnalbed = true;

	public override void SetPopupInfo( PopupType popupType, PopupData popupData, System.Action okAction = null,
									   System.Action cancelAction = null, object param = null)
	{
		ItemCombinePopupData data = popupData as ItemCombinePopupData;
		m_popupData = data;
		if( data )
		{
			if( m_adObject )
			{
				// ElementPiece items never get the ad option, and their menu is moved to the
				// origin to fill the space the ad button would use.
				m_adObject.SetActive( data.item.ItemData.itemType != ItemType.ElementPiece );
			}
			if( data.item.ItemData.itemType == ItemType.ElementPiece && m_menuTrans )
			{
				m_menuTrans.localPosition = Vector3.zero;
			}
		}

		if( m_readyEffectSpine )
		{
			MeshRenderer mr = m_readyEffectSpine.GetComponent<MeshRenderer>();
			// All three effects are drawn one sorting step above the popup's lowest depth so they
			// appear over it.
			if( mr )
				mr.sortingOrder = LowDepth + 1;
		}
		if( m_resultEffectSpine )
		{
			MeshRenderer mr = m_resultEffectSpine.GetComponent<MeshRenderer>();
			if( mr )
				mr.sortingOrder = LowDepth + 1;
		}
		if( m_resultFailEffectSpine )
		{
			MeshRenderer mr = m_resultFailEffectSpine.GetComponent<MeshRenderer>();
			if( mr )
				mr.sortingOrder = LowDepth + 1;
		}

		// Loaded before Refresh because Refresh reads both to decide the ad button state.
		m_adData = AdvertisementTable.GetData( Config.ADVERTISEMENT_ITEM_COMBINE_ID );
		m_advertisement = DDUser.Instance.GetAdvertisement( Config.ADVERTISEMENT_ITEM_COMBINE_ID );

		Refresh();
		base.SetPopupInfo( popupType, popupData, okAction, cancelAction, param );
	}

	/// <summary>
	/// Recomputes all displays from current inventory and gold, so it is called again after a shop
	/// visit and after each combine result.
	/// </summary>
	public override void Refresh()
	{
		base.Refresh();

		m_lackWealth = false;
		if( m_popupData && m_popupData.item )
		{
			// The recipe is looked up by the target item id; the material is then the target's
			// CombineMaterialID, not necessarily the popup's own item.
			ItemData        result = ItemTable.GetData( m_popupData.item.ItemData.CombinePossibleItem );
			if( result )
			{
				ItemData        material = ItemTable.GetData( result.CombineMaterialID );
				if( m_materialIconSprite )
				{
					m_materialIconSprite.spriteName = material.IconFileName;
				}
				if( m_materialBGSprite )
				{
					// A BG name of length 1 or less counts as no background, and the sprite is
					// then resized to its atlas size only when shown.
					m_materialBGSprite.cachedGameObject.SetActive( material && 1 < material.BGFileName.Length );
					if( m_materialBGSprite.cachedGameObject.activeSelf )
					{
						m_materialBGSprite.spriteName = material.BGFileName;
						m_materialBGSprite.width = m_materialBGSprite.GetAtlasSprite().width;
						m_materialBGSprite.height = m_materialBGSprite.GetAtlasSprite().height;
					}
				}
				if( m_materialValueLabel )
				{
					m_materialValueLabel.cachedGameObject.SetActive( material && material.BuffType != null && 0.0f < material.Value  );
					if( m_materialValueLabel.cachedGameObject.activeSelf )
					{
						// Fixed values get a plus sign, others a percent; a value of 5 shows as
						// "+5" or "5%".
						m_materialValueLabel.text = string.Format( material.unit == ItemData.Unit.Fixed ? "+{0}" : "{0}%", material.Value );
					}
				}

				if( m_materialNameLabel )
				{
					m_materialNameLabel.text = material.name;
				}
				int holdCount = DDUser.Instance.GetInventoryDataCount( InventoryObject.Type.Item, material.id );
				if( m_materialCountLabel )
				{
					// NGUI color tags colour the owned count red when short and cyan otherwise;
					// holding 3 of 5 gives "([e33131]3[-]/5)".
					m_materialCountLabel.text = string.Format( holdCount < result.CombineMaterialCount ? "([e33131]{0}[-]/{1})" : "([78e5ff]{0}[-]/{1})", holdCount, result.CombineMaterialCount );
				}
				if( m_priceLabel )
				{
					m_priceLabel.text = string.Format( "{0}", result.CombinePrice );
				}

				if( m_alignTools )
				{
					m_alignTools.SetAllign();
				}

				if( m_combineButton )
				{
					m_combineButton.EnabledColor = true;
					// Enabled follows material count while ValueEnabled separately tracks gold, so
					// a button can be clickable yet show the price as unaffordable.
					m_combineButton.Enabled		 = holdCount >= result.CombineMaterialCount;
					m_combineButton.ValueEnabled = Wealth.Instance.Gold >= result.CombinePrice;
				}

				if( m_adCombineButton )
				{
					// Once views reach the limit the ad button is greyed, its icon hidden and its
					// text replaced by the view tally, such as "(3/3)".
					if( m_adData && m_advertisement && m_adData.limitCount <= m_advertisement.viewCount )
					{
						m_adCombineButton.EnabledColor = false;
						m_adCombineButton.Enabled = false;
						m_adCombineButton.SetIconVisible( false );
						m_adCombineButton.SetValue( string.Format( "({0}/{1})", m_advertisement.viewCount, m_adData.limitCount ) );
					}
					else
					{
						m_adCombineButton.EnabledColor = true;
						m_adCombineButton.Enabled = holdCount >= result.CombineMaterialCount;
						m_adCombineButton.ValueEnabled = Wealth.Instance.Gold >= result.CombinePrice;
						m_adCombineButton.SetValue( string.Format( "{0}", result.CombinePrice ) );
					}
				}

				// These two flags are what combine checks, so they must be updated on every
				// Refresh.
				m_lackWealth = Wealth.Instance.Gold < result.CombinePrice;
				m_touchEnalbed =  holdCount >= result.CombineMaterialCount;
			}
		}
	}


	/// <summary>
	/// Toggles the combine button collider; combine turns it off and only a result effect's
	/// Complete event turns it back on.
	/// </summary>
	void SetEnalbed( bool v )
	{
		if( m_buttonCollider )
		{
			m_buttonCollider.enabled = v;
		}
	}

	/// <summary>
	/// finishedCallback runs from the Spine Complete event, so the combine result is shown only
	/// after the ready animation ends; without the spine object the callback never runs.
	/// </summary>
	public void ShowReadyEffect( System.Action finishedCallback )
	{
		if( m_readyEffectSpine )
		{
			SoundManager.instance.PlaySound( SoundManager.SoundType.effect, "reinforce_ready" );
			m_readyEffectSpine.gameObject.SetActive( true );
			m_readyEffectSpine.Initialize( true );
			m_readyEffectSpine.state.SetAnimation( 0, "animation", false );

			m_readyEffectSpine.state.Complete += delegate (Spine.TrackEntry trackEntry)
			{
				if( finishedCallback != null )
				{
					finishedCallback();
				}
			};
		}
	}
	/// <summary>
	/// Plays the success or fail animation and re-enables the button collider when it completes.
	/// </summary>
	public void ShowResultEffect( bool success )
	{
		if( success )
		{
			if( m_resultEffectSpine )
			{
				SoundManager.instance.PlaySound( SoundManager.SoundType.effect, "charm_success" );
				m_resultEffectSpine.gameObject.SetActive( true );
				m_resultEffectSpine.Initialize( true );
				m_resultEffectSpine.state.SetAnimation( 0, "animation", false );

				m_resultEffectSpine.state.Complete += delegate ( Spine.TrackEntry trackEntry )
				{
					SetEnalbed( true );
				};
			}
		}
		else
		{
			if( m_resultFailEffectSpine )
			{
				SoundManager.instance.PlaySound( SoundManager.SoundType.effect, "charm_fail" );
				m_resultFailEffectSpine.gameObject.SetActive( true );
				m_resultFailEffectSpine.Initialize( true );
				m_resultFailEffectSpine.state.SetAnimation( 0, "animation", false );

				m_resultFailEffectSpine.state.Complete += delegate ( Spine.TrackEntry trackEntry )
				{
					SetEnalbed( true );
				};
			}
		}
	}


	/// <summary>
	/// ad is forwarded as the viewAd flag so the server can apply the ad variant of the combine.
	/// </summary>
	void combine( bool ad )
	{
		if( m_touchEnalbed )
		{
			if( Config.isServer )
			{
				if( m_popupData && m_popupData.item )
				{
					// With too little gold no request is sent; the confirm popup's yes action
					// opens the gold shop.
					if( m_lackWealth )
					{
						SoundManager.instance.PlayUISound( SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_fail.ToString() );
						CommonConfirmPopupData confirmData = new CommonConfirmPopupData( LangPack.Get( "Notice" ), LangPack.Get( "LackGoldDesc" ), LangPack.Get( "GotoShop" ), LangPack.Get( "Cancel" ), CommonConfirmPopup.Type.YesNo );
						PopupUI.ShowPopup( PopupType.CommonConfirmPopup, confirmData, delegate ()
						{
							ShopPopupData popupData = new ShopPopupData( ShopPopup.ShopTabMenu.Gold );
							// Refresh runs from the delegate handed to the shop so the gold state
							// is re-read after a shop visit.
							DDUser.ShowShopPopup( popupData, null, delegate ()
							{
								Refresh();
							} );
						}, null );
					}
					else
					{
						// Input is locked before the post; both locks stay until the ready-effect
						// callback below runs.
						m_touchEnalbed = false;
						SetEnalbed( false );

						ItemData itemData = ItemTable.GetData( m_popupData.item.ItemData.CombinePossibleItem );
						// itemId is the target item id, the same one Refresh used to find the
						// recipe.
						DDUser.Instance.SynchronizationPost( Config.URL_USE_COMBINE, new Dictionary<string, object>() { { "itemId", m_popupData.item.ItemData.CombinePossibleItem }, { "viewAd", ad } }, delegate ( DDWWW.HttpStatus httpStatus, JSONObject data )
						{
							if( data.GetInt( "success" ) == 1 )
							{
								JSONObject jData = data.GetJSONObject( "result" );
								if( jData != null )
								{
									if( jData.Get( "combineSuccess" ) != null )
									{
										// The reply is applied only after the ready effect
										// finishes, so the result and the chat notice follow the
										// animation.
										ShowReadyEffect( delegate ()
										{
											bool success = jData.GetBoolean( "combineSuccess" );
											ShowResultEffect( success );
																	
											// The result slot is filled from the server's
											// combineItemId, which may differ from the recipe's
											// target item.
											ItemData result = ItemTable.GetData( jData.GetInt( "combineItemId" ) );
											if( result )
											{
												if( m_resultIconSprite )
												{
		         									m_resultIconSprite.cachedGameObject.SetActive( true );
													m_resultIconSprite.spriteName = result.IconFileName;
													
												}
												if( m_resultBGSprite )
												{
													m_resultBGSprite.cachedGameObject.SetActive( result && 1 < result.BGFileName.Length );
													if( m_resultBGSprite.cachedGameObject.activeSelf )
													{
														m_resultBGSprite.spriteName = result.BGFileName;
														m_resultBGSprite.width = m_resultBGSprite.GetAtlasSprite().width;
														m_resultBGSprite.height = m_resultBGSprite.GetAtlasSprite().height;
													}
												}
												if( m_resultValueLabel )
												{
													m_resultValueLabel.cachedGameObject.SetActive( result && result.BuffType != null && 0.0f < result.Value  );
													if( m_resultValueLabel.cachedGameObject.activeSelf )
													{
														m_resultValueLabel.text = string.Format( result.unit == ItemData.Unit.Fixed ? "+{0}" : "{0}%", result.Value );
													}
												}
												if( m_resultNameLabel )
												{
													m_resultNameLabel.cachedGameObject.SetActive( true );
													m_resultNameLabel.text = result.name;

												}
												if( m_emptyObject )
												{
													m_emptyObject.SetActive( false );
												}
											}
											// The chat notice names the recipe target item, looked
											// up before the post, in its chat colour.
											UI_Singleton<ChatUI>.Instance.AddLocal( string.Format( LangPack.Get( success ? "NoticeSelfCombineSuccess" : "NoticeSelfCombineFail" ), itemData.ChatColor, itemData.name ) );

											// Input is released before Refresh, which then sets
											// the flag again from the current material count.
											m_touchEnalbed = true;

											Refresh();
										} );
									}
								}
							}
						}, true);
					}

				}
			}
		}
	}

	public void onClickCombine()
	{
		combine( false );
	}

	public void onClickAdInfo()
	{
		SoundManager.instance.PlayUISound( SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString() );
		if( m_adInfoObject )
		{
			m_adInfoObject.SetActive( !m_adInfoObject.activeSelf );
		}
	}

	public void onClickAdCombine()
	{
		SoundManager.instance.PlayUISound( SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString() );
		CommonIndicatorManager.instance.Show();
		// A loading indicator covers the ad; combine runs only when the ad reports success.
		AdvertisementManager.instance.ShowAd( AdvertisementData.Type.Recruit, delegate ( bool success )
		{
			CommonIndicatorManager.instance.Hide();

			if( success )
			{
				combine( true );
			}
		} );
	}
}

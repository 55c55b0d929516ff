/*
 * Shows a package that pays rewards at purchase plus sub package rewards, each displayed as a
 * LevelPerRewardCell that is handed this popup, and drives the purchase. SetPopupInfo fills title,
 * description and price, builds the immediate and sub package cells and calls Refresh. Refresh
 * marks the immediate cells complete once the purchase limit is reached and sets each sub package
 * cell to Valid or Complete from the id lists in the user's SubProductInfo. onClickBuy pays
 * through the store chosen by Config.store, reports the purchase to the server and analytics, and
 * ends each server reply with Refresh and buyCallback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Shop entry to display plus an optional callback invoked after every server reply to a purchase.
/// </summary>
public class ShopPackageInfoGoalRepeatPopupData : PopupData
{
    public ShopData shopData;
    public Action buyCallback;

    public ShopPackageInfoGoalRepeatPopupData(ShopData data, Action buyCallback)
    {
        shopData = data;
        this.buyCallback = buyCallback;
    }
}

public class ShopPackageInfoGoalRepeatPopup : PopupUI
{
    public UILabel m_titleLabel;
    public UILabel m_descLabel;
    public dhUIButton m_buyButton;

    public ScrollViewGrid m_immediatelyGrid;
    public ScrollViewGrid m_goalGrid;

    List<PackageImmediatelyCell> m_immediatelyCells = new List<PackageImmediatelyCell>();
    /// <summary>
    /// One cell per sub package found in SubPackageTable; Refresh matches them to the user's active
    /// and taken ids through Data.id.
    /// </summary>
    List<LevelPerRewardCell> m_rewardCells = new List<LevelPerRewardCell>();

    /// <summary>
    /// Assigned before the null check, so a PopupData of another type leaves it null and Refresh
    /// and onClickBuy then do nothing.
    /// </summary>
    private ShopPackageInfoGoalRepeatPopupData m_popupData;
    
    public override void SetPopupInfo(PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
    {
        ShopPackageInfoGoalRepeatPopupData _popupData = popupData as ShopPackageInfoGoalRepeatPopupData;
        m_popupData = _popupData;
        
        if (_popupData)
        {
            if (m_titleLabel)
            {
                m_titleLabel.text = _popupData.shopData.name;
            }

            if (m_descLabel)
            {
                m_descLabel.text = _popupData.shopData.descript;
            }

            if (m_buyButton)
            {
                // One store prices come from its own product list by oneInappID and leave the
                // button unchanged when unknown; other stores read currency code and price by
                // inappID.
                if (Config.store == Config.Store.oneStore)
                {
                    IapResponse.Product product = OneStoreIapManger.Instance.GetProductInfo(_popupData.shopData.oneInappID);

                    if (product != null)
                    {
                        m_buyButton.SetValue(string.Format("KRW {0}", product.price));
                    }
                }
                else
                {
                    BillingManager.ProductDetailInfo productDetailInfo = BillingManager.GetProductDetailInfo(_popupData.shopData.inappID);

                    m_buyButton.SetValue(string.Format("{0} {1}", productDetailInfo.priceCurrencyCode, productDetailInfo.price));
                }
            }

            // Each immediate reward id is looked up in PackageTable and gets its own cell; rewards
            // whose cell cannot be created are not tracked.
            for (int i = 0; i < _popupData.shopData.RewardIDs.Length; i++)
            {
                PackageData data = PackageTable.GetData(_popupData.shopData.RewardIDs[i]);

                PackageImmediatelyCell cell = createImmediatelyCell();

                if (cell)
                {
                    cell.Show(data);
                    
                    m_immediatelyCells.Add(cell);
                }
            }
            
            // Sub package ids missing from SubPackageTable get no cell; each one found is shown
            // with a reference to this popup.
            for (int i = 0; i < _popupData.shopData.SubRewardIDs.Length; i++)
            {
                SubPackageData data = SubPackageTable.GetData(_popupData.shopData.SubRewardIDs[i]);

                if (data)
                {
                    LevelPerRewardCell cell = createLevelPerRewardCell();

                    if (cell)
                    {
                        cell.Show(data, this);
                    
                        m_rewardCells.Add(cell);
                    }
                }
            }

            // Called after both grids are built so the cells start in the state of the user's
            // purchase.
            Refresh();
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }
    
    public override void Refresh()
    {
        base.Refresh();
        
        if (m_popupData && m_popupData.shopData)
        {
            Product product = null;
            if (DDUser.Instance.Products.ContainsKey(m_popupData.shopData.id))
            {
                product = DDUser.Instance.Products[m_popupData.shopData.id];
            }
            if (m_buyButton)
            {
                // Unlike the hidden button of the repeat popup, this one stays visible and is only
                // disabled once buyCount reaches LimitCount; with no Products entry it stays
                // enabled.
                m_buyButton.Enabled =  product == null ||  ( product != null && (product.buyCount < m_popupData.shopData.LimitCount )) ;
            }

            for (int i = 0; i < m_immediatelyCells.Count; i++)
            {
                // Immediate rewards show as complete once a purchase exists and buyCount has
                // reached LimitCount.
                m_immediatelyCells[i].SetComplete(product != null &&  (product.buyCount >= m_popupData.shopData.LimitCount ));
            }

            // Sub package cells are updated only after a purchase that has a SubProductInfo entry;
            // until then they keep the status they were created with.
            if (product != null)
            {
                SubProductInfo info = DDUser.Instance.GetSubProductInfo(m_popupData.shopData.id);

                if (info)
                {
                    // For each cell, a match in activeIds sets Valid and a match in takeIds then
                    // sets Complete, so an id listed in both ends as Complete and a cell matching
                    // neither keeps its previous status.
                    for (int i = 0; i < m_rewardCells.Count; i++)
                    {
                        for (int index = 0; index < info.activeIds.Count; index++)
                        {
                            if (m_rewardCells[i].Data.id == info.activeIds[index])
                            {
                                m_rewardCells[i].SetStatus(LevelPerRewardCell.Status.Valid);
                                break;
                            }
                        }

                        for (int index = 0; index < info.takeIds.Count; index++)
                        {
                            if (m_rewardCells[i].Data.id == info.takeIds[index])
                            {
                                m_rewardCells[i].SetStatus(LevelPerRewardCell.Status.Complete);
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
    #region Cls
    /// <summary>
    /// Clones the grid's template, parents it under the grid and resets localScale to one since
    /// reparenting keeps world scale; returns null when the grid, template or component is missing.
    /// </summary>
    private PackageImmediatelyCell createImmediatelyCell()
    {
        if (m_immediatelyGrid && m_immediatelyGrid.scrollViewItem)
        {
            GameObject clone = Instantiate(m_immediatelyGrid.scrollViewItem) as GameObject;
            
            PackageImmediatelyCell cell = clone.GetComponent<PackageImmediatelyCell>();

            if (cell)
            {
                cell.cacheTransform.parent = m_immediatelyGrid.cacheTransform;
                cell.cacheTransform.localScale = Vector3.one;
                return cell;

            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Same cloning as createImmediatelyCell for the sub package grid, returning its
    /// LevelPerRewardCell or null.
    /// </summary>
    private LevelPerRewardCell createLevelPerRewardCell()
    {
        if (m_goalGrid && m_goalGrid.scrollViewItem)
        {
            GameObject clone = Instantiate(m_goalGrid.scrollViewItem) as GameObject;
            
            LevelPerRewardCell cell = clone.GetComponent<LevelPerRewardCell>();

            if (cell)
            {
                cell.cacheTransform.parent = m_goalGrid.cacheTransform;
                cell.cacheTransform.localScale = Vector3.one;
                return cell;

            }
        }
        
        return null;
    }

    #endregion
    
    /// <summary>
    /// The One store path continues only on result code "0000"; other or null responses end without
    /// Refresh or buyCallback. Unlike the repeat popup, nothing is claimed after a purchase.
    /// </summary>
    public void onClickBuy()
    {
        if (m_popupData)
        {
            if (Config.store == Config.Store.oneStore)
            {
                OneStoreIapManger.Instance.RequestPaymenet(m_popupData.shopData, response =>
                {
                    if (response != null && response.result != null)
                    {
                        if (response.result.code == "0000")
                        {
                            SA.Common.Pattern.Singleton<DDWWW>.Instance.Post(Config.URL_PRODUCT_BUY, new Dictionary<string, object>()
                            {
                                {"productId", m_popupData.shopData.id},
                                {"number", 1},
                                {"store", Config.store.ToString()},
                                {"receipt", response.result.txid},
                                {"signdata", response.result.receipt}
                            }, (httpStatus, data) =>
                            {
                                // On server success the purchase is logged to Adbrix in KRW under
                                // the store transaction id.
                                if (data.Get("success") != null && data.GetInt("success") == 1)
                                {
                                    IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.purchase(response.result.txid, m_popupData.shopData.inappID, m_popupData.shopData.inappID, m_popupData.shopData.PriceKRW, 1, IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.Currency.KR_KRW, string.Empty);
                                }
                    
                                // Runs after every server reply whatever its success value,
                                // followed by buyCallback.
                                Refresh();

                                if (m_popupData != null && m_popupData.buyCallback != null)
                                {
                                    m_popupData.buyCallback();
                                }
                                
                            }, true);
                        }
                    }
                });
            }
            else
            {
                // The indicator covers only the store request and is hidden when the store result
                // arrives.
                CommonIndicatorManager.instance.Show();
                
                BillingManager.Purchase(m_popupData.shopData.inappID, result =>
                {
                    CommonIndicatorManager.instance.Hide();

                    SA.Common.Pattern.Singleton<DDWWW>.Instance.Purchase(m_popupData.shopData, result, (httpStatus, data) =>
                    {
                        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_buy.ToString(), false);
                    
                        // Only Google Play and App Store builds log the purchase to analytics,
                        // each with its own plugin.
                        if (data.Get("success") != null && data.GetInt("success") == 1)
                        {
                            if (Config.store == Config.Store.gplay)
                            {
                                IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.purchase(result.Google_PurchaseInfo.OrderId, m_popupData.shopData.inappID, m_popupData.shopData.inappID, m_popupData.shopData.PriceKRW, 1, IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.Currency.KR_KRW, string.Empty);
                            }
                            else if (Config.store == Config.Store.App)
                            {
                                string krCurrency = AdBrixPluginIOS.AdBrixCurrencyName(1);
                                AdBrixPluginIOS.Purchase(m_popupData.shopData.inappID, m_popupData.shopData.PriceKRW, krCurrency, string.Empty);
                            }
                    
                        }
                        
                        // Refresh and buyCallback follow every server reply, successful or not.
                        Refresh();

                        if (m_popupData != null && m_popupData.buyCallback != null)
                        {
                            m_popupData.buyCallback();
                        }
                        
                    });
                });    
            }
        }
    }
}

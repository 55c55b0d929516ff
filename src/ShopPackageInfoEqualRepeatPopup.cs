/*
 * Shows a package that pays a set of rewards at purchase and then repeating sub package rewards
 * that can be claimed once per calendar day, and drives both the purchase and the daily claim.
 * SetPopupInfo fills the labels and the price, builds one cell per immediate reward and one per
 * reward inside each sub package, then calls Refresh. Refresh reads the user's Products entry and
 * SubProductInfo for the shop id to toggle the buy button, mark cells complete and fill the day
 * and claim counters. onClickBuy pays through the store that Config.store selects, reports to the
 * server, claims the first daily reward on success, and ends each server reply with Refresh and
 * the caller's buyCallback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Carries the shop entry to display and an optional callback that the popup invokes after every
/// server reply to a purchase.
/// </summary>
public class ShopPackageInfoEqualRepeatPopupData : PopupData
{
    public ShopData shopData;
    public Action buyCallback;

    public ShopPackageInfoEqualRepeatPopupData(ShopData data, Action buyCallback)
    {
        shopData = data;
        this.buyCallback = buyCallback;
    }
}

public class ShopPackageInfoEqualRepeatPopup : PopupUI
{
    public UILabel m_titleLabel;
    public UILabel m_descLabel;
    public dhUIButton m_buyButton;
    public dhUIButton m_rewardbutton;

    public ScrollViewGrid m_immediatelyGrid;
    public ScrollViewGrid m_repeatGrid;
    /// <summary>
    /// Shown only once the package has been bought up to its LimitCount, together with the claim
    /// progress bar and count label.
    /// </summary>
    public GameObject m_rewardInfoObjcet;
    public UIProgressBar m_rewardInfoProgressBar;
    public UILabel m_rewardInfoCountLabel;
    public UILabel m_remainDaylabel;
    
    /// <summary>
    /// Filled by SetPopupInfo and walked by Refresh to set the complete state; cells are only
    /// appended, and nothing in this class clears these lists.
    /// </summary>
    List<PackageImmediatelyCell> m_immediatelyCells = new List<PackageImmediatelyCell>();
    List<PackageImmediatelyCell> m_repeatCells = new List<PackageImmediatelyCell>();

    /// <summary>
    /// Assigned from the cast before the null check, so passing another PopupData type leaves it
    /// null and Refresh, onClickBuy and onClickReward then do nothing.
    /// </summary>
    private ShopPackageInfoEqualRepeatPopupData m_popupData;
    
    public override void SetPopupInfo(PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
    {
        ShopPackageInfoEqualRepeatPopupData _popupData = popupData as ShopPackageInfoEqualRepeatPopupData;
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

                // One store prices come from its own product list by oneInappID, and the button
                // keeps its previous text when that product is unknown; every other store reads
                // currency code and price by inappID.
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

            // Each immediate reward id is resolved in PackageTable and shown in its own cell; when
            // no cell can be created the reward is skipped and not tracked.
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
            
            // For each sub package found, every one of its rewards gets a repeat cell;
            // RewardTypes, RewardIds and RewardValues are read as parallel arrays at index j,
            // bounded by the length of RewardIds.
            for (int i = 0; i < _popupData.shopData.SubRewardIDs.Length; i++)
            {
                SubPackageData data = SubPackageTable.GetData(_popupData.shopData.SubRewardIDs[i]);

                if (data)
                {
                    for (int j = 0; j < data.RewardIds.Length; j++)
                    {
                        // Reward types other than the five handled below keep an empty icon name
                        // and a scale of one; an item missing from ItemTable still gets the 0.6
                        // scale but no icon.
                        string iconName = string.Empty;
                        Vector3 scale = Vector3.one;
                        
                        if (data.RewardTypes[j] == MessageTakeType.item)
                        {
                            ItemData itemData = ItemTable.GetData(data.RewardIds[j]);

                            if (itemData)
                            {
                                iconName = itemData.IconFileName;
                            }

                            scale = new Vector3(0.6f,0.6f,1f);
                        }
                        else if (data.RewardTypes[j] == MessageTakeType.gold)
                        {
                            iconName = "shop_gold";
                            scale = new Vector3(0.8f,0.8f,1f);
                        }
                        else if (data.RewardTypes[j] == MessageTakeType.diamond)
                        {
                            iconName = "shop_dia_2";
                            scale = new Vector3(0.6f,0.6f,1f);
                        }
                        else if (data.RewardTypes[j] == MessageTakeType.recipeDragon)
                        {
                            iconName = "shop_scroll";
                            scale = new Vector3(0.6f,0.6f,1f);
                        }
                        else if (data.RewardTypes[j] == MessageTakeType.gachaEgg)
                        {
                            iconName = "shop_egg";
                            scale = new Vector3(0.8f,0.8f,1f);
                        }

                        PackageImmediatelyCell cell = createRepeatCell();

                        if (cell)
                        {
                            cell.Show(iconName, scale, data.RewardValues[j]);
                    
                            m_repeatCells.Add(cell);
                        }

                    }
                }
            }

            // Runs after all cells exist so their complete state matches the user's purchase on
            // first display.
            Refresh();
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }
    
    public override void Refresh()
    {
        base.Refresh();
        
        // Purchase state comes from DDUser's Products keyed by shop id; no entry means the package
        // was never bought.
        if (m_popupData && m_popupData.shopData)
        {
            Product product = null;
            if (DDUser.Instance.Products.ContainsKey(m_popupData.shopData.id))
            {
                product = DDUser.Instance.Products[m_popupData.shopData.id];
            }
            if (m_buyButton)
            {
                // The buy button is both shown and enabled while there is no purchase or buyCount
                // is below LimitCount; for example with LimitCount 1 a single purchase hides it.
                m_buyButton.cacheGameObject.SetActive( product == null ||  ( product != null && (product.buyCount < m_popupData.shopData.LimitCount )) );

                m_buyButton.Enabled =  product == null ||  ( product != null && (product.buyCount < m_popupData.shopData.LimitCount )) ;
            }

            for (int i = 0; i < m_immediatelyCells.Count; i++)
            {
                // Immediate rewards show as complete exactly when the buy button is hidden, that
                // is once the purchase limit is reached.
                m_immediatelyCells[i].SetComplete(product != null &&  (product.buyCount >= m_popupData.shopData.LimitCount ));
            }

            if (m_rewardInfoObjcet)
            {
                m_rewardInfoObjcet.SetActive(product != null &&  (product.buyCount >= m_popupData.shopData.LimitCount ));
            }

            // The day and claim counters need both a purchase and a SubProductInfo entry;
            // otherwise the labels, bar and reward button keep their previous state.
            if (product != null)
            {
                SubProductInfo info = DDUser.Instance.GetSubProductInfo(m_popupData.shopData.id);

                if (info)
                {
                    int maxDay = m_popupData.shopData.GetLimitDay();
                    
                    // dt is the time left until the period ends and TimeSpan.Days truncates; with
                    // maxDay 30 and 19.5 days left, dt.Days is 19, setRemainDay receives 11 and
                    // its label shows 30 - 11 = 19.
                    DateTime endDate = info.DateCreated.AddDays(maxDay);
                    TimeSpan dt = endDate - Timef.time;
                    
                    setRemainDay(maxDay - dt.Days, maxDay);

                    // Claims are counted against the number of days, for example 3 claims over 30
                    // days show (3 / 30) and fill the bar to 0.1.
                    setTakeCount(info.takeCount, maxDay);
                    
                    // Both times are converted to UTC and shifted by nine hours before the year,
                    // month and day are compared, so a claim counts as done for the rest of that
                    // UTC+9 calendar day whatever the device time zone.
                    DateTime recvDt = info.lastReceiveDate.ToUniversalTime().AddHours( 9 );
                    DateTime nowDt = Timef.time.ToUniversalTime().AddHours( 9 );
                    
                    bool isComplete = ( (recvDt.Year ==  nowDt.Year) && (recvDt.Month == nowDt.Month) && (recvDt.Day == nowDt.Day) ); 
                    
                    if (m_rewardbutton)
                    {
                        // Once a claim is recorded for today, claiming is disabled and every
                        // repeat cell is marked complete until the date changes.
                        m_rewardbutton.Enabled = !isComplete;
                    }

                    for (int i = 0; i < m_repeatCells.Count; i++)
                    {
                        m_repeatCells[i].SetComplete(isComplete);
                    }
                }
            }
        }
    }

    #region Cls
    /// <summary>
    /// Clones the grid's template item, parents it under the grid and resets localScale to one,
    /// because reparenting keeps the world scale and would change the local one; returns null when
    /// the grid, its template or the cell component is missing.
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
    /// Same cloning as createImmediatelyCell, but under the repeat grid.
    /// </summary>
    private PackageImmediatelyCell createRepeatCell()
    {
        if (m_repeatGrid && m_repeatGrid.scrollViewItem)
        {
            GameObject clone = Instantiate(m_repeatGrid.scrollViewItem) as GameObject;
            
            PackageImmediatelyCell cell = clone.GetComponent<PackageImmediatelyCell>();

            if (cell)
            {
                cell.cacheTransform.parent = m_repeatGrid.cacheTransform;
                cell.cacheTransform.localScale = Vector3.one;
                return cell;

            }
        }
        
        return null;
    }
    
    
    /// <summary>
    /// remainDay arrives as days elapsed, so totalDay - remainDay turns it back into the days left
    /// that the label shows.
    /// </summary>
    void setRemainDay(int remainDay, int totalDay)
    {
        if (m_remainDaylabel)
        {
            m_remainDaylabel.text = string.Format(LangPack.Get("DaysRemaining"), totalDay - remainDay);
        }
    }

    void setTakeCount(int cnt, int total)
    {
        if (m_rewardInfoCountLabel)
        {
            m_rewardInfoCountLabel.text = string.Format("({0} / {1})", cnt, total);
        }

        if (m_rewardInfoProgressBar)
        {
            // The bar value is the float ratio cnt / total, between 0 and 1 while cnt does not
            // exceed total.
            m_rewardInfoProgressBar.Set((float)cnt / (float)total, true);
        }
    }

    #endregion
    
    /// <summary>
    /// Nothing happens without popup data. The One store path continues only when the payment
    /// response carries result code "0000"; a null response or any other code ends without Refresh
    /// or buyCallback.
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
                            // The store transaction id is sent as receipt and the store receipt as
                            // signdata, for one unit of the shop id.
                            SA.Common.Pattern.Singleton<DDWWW>.Instance.Post(Config.URL_PRODUCT_BUY, new Dictionary<string, object>()
                            {
                                {"productId", m_popupData.shopData.id},
                                {"number", 1},
                                {"store", Config.store.ToString()},
                                {"receipt", response.result.txid},
                                {"signdata", response.result.receipt}
                            }, (httpStatus, data) =>
                            {
                                if (data.Get("success") != null && data.GetInt("success") == 1)
                                {
                                    // On server success the purchase is logged to Adbrix in KRW
                                    // and the first daily reward is claimed at once through
                                    // onClickReward.
                                    IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.purchase(response.result.txid, m_popupData.shopData.inappID, m_popupData.shopData.inappID, m_popupData.shopData.PriceKRW, 1, IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.Currency.KR_KRW, string.Empty);

                                    onClickReward();
                                }
                    
                                // Refresh and buyCallback run after every server reply, successful
                                // or not, so the caller can reload its own state.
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
                // The indicator covers the store request and is hidden as soon as the store result
                // arrives, before the server call.
                CommonIndicatorManager.instance.Show();
                
                BillingManager.Purchase(m_popupData.shopData.inappID, result =>
                {
                    CommonIndicatorManager.instance.Hide();

                    // The store result is forwarded to the server; the buy sound plays on any
                    // reply.
                    SA.Common.Pattern.Singleton<DDWWW>.Instance.Purchase(m_popupData.shopData, result, (httpStatus, data) =>
                    {
                        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_buy.ToString(), false);
                    
                        if (data.Get("success") != null && data.GetInt("success") == 1)
                        {
                            // Only Google Play and App Store builds log the purchase to analytics,
                            // each through its own plugin; the Google order id identifies the
                            // Google purchase.
                            if (Config.store == Config.Store.gplay)
                            {
                                IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.purchase(result.Google_PurchaseInfo.OrderId, m_popupData.shopData.inappID, m_popupData.shopData.inappID, m_popupData.shopData.PriceKRW, 1, IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.Currency.KR_KRW, string.Empty);
                            }
                            else if (Config.store == Config.Store.App)
                            {
                                string krCurrency = AdBrixPluginIOS.AdBrixCurrencyName(1);
                                AdBrixPluginIOS.Purchase(m_popupData.shopData.inappID, m_popupData.shopData.PriceKRW, krCurrency, string.Empty);
                            }
                    
                            onClickReward();
                        }
                        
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

    /// <summary>
    /// Plays the buy sound, then claims the daily reward through the server, sending only
    /// SubRewardIDs[0], so the shop data must hold at least one sub package id. Without a Products
    /// entry for the shop id no request is sent; after any reply Refresh updates the button,
    /// counters and cells.
    /// </summary>
    public void onClickReward()
    {
        if (m_popupData)
        {
            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_buy.ToString(), false);
            
            Product product = null;
            if (DDUser.Instance.Products.ContainsKey(m_popupData.shopData.id))
            {
                product = DDUser.Instance.Products[m_popupData.shopData.id];
            }

            if (product != null)
            {
                SA.Common.Pattern.Singleton<DDWWW>.Instance.Post(Config.URL_PRODUCT_BUY_SUBPACKAGE, new Dictionary<string, object>() {
                    {"productId", m_popupData.shopData.id},
                    {"subPackageId", m_popupData.shopData.SubRewardIDs[0]}
                }, (httpStatus, data) =>
                {
                    Refresh();
                }, true);
            }
        }
    }
    
}

/*
 * Shows a single shop package with its price, a discount tag, reward totals and purchase limit,
 * and drives its purchase. SetPopupInfo fills the labels, computes the discount from FlatPrice and
 * PriceKRW, sums diamonds and gold, picks up to three distinct single items for the icon, then
 * calls Refresh. Refresh finds the user's Products entry for the package, by key or by productID,
 * and toggles the buy button, the limit label, the price label and the limit text, taking time or
 * day text from GetLimitTimeText. onClickBuy pays through the store chosen by Config.store,
 * reports to the server and ends each server reply with Refresh and buyCallback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


/// <summary>
/// Shop entry to display plus an optional callback invoked after every server reply to a purchase.
/// </summary>
public class ShopPackageInfoPopupData : PopupData
{
    public ShopData shopData;
    public Action buyCallback;

    public ShopPackageInfoPopupData(ShopData data, Action buyCallback)
    {
        shopData = data;
        this.buyCallback = buyCallback;
    }
}

public class ShopPackageInfoPopup : PopupUI
{
    public UILabel m_nameLabel;
    public UILabel m_descLabel;
    public UILabel m_warnLabel;

    public GameObject m_bestObject;
    
    public AssetBundleSprite m_itemSprite;
    public AssetBundleSprite m_diamondSprite;
    public AssetBundleSprite m_goldSprite;
    
    public dhUIButton m_buyButton;
    
    public UILabel m_unlimitLabel;
    public UILabel m_priceLabel;

    public LocalizeLabel m_limitCountLabel;
    public LocalizeLabel m_receiveLabel;
    public GameObject m_receiveObj;

    /// <summary>
    /// Assigned only when the incoming data is a ShopPackageInfoPopupData, so a later call with
    /// another type keeps the earlier data.
    /// </summary>
    private ShopPackageInfoPopupData m_popupData;
    
    public override void SetPopupInfo(PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
    {
        ShopPackageInfoPopupData _popupData = popupData as ShopPackageInfoPopupData;
        
        if (_popupData)
        {
            m_popupData = _popupData;

            if (m_nameLabel)
            {
                m_nameLabel.text = _popupData.shopData.name;
            }

            if (m_descLabel)
            {
                m_descLabel.text = _popupData.shopData.descript;
            }
            
            if (m_bestObject)
            {
                // The best marker is hidden whenever popup data is set; nothing in this class
                // shows it.
                m_bestObject.SetActive(false);
            }

            if (m_buyButton)
            {
                if (Config.store == Config.Store.oneStore)
                {
                    // One store prices come from its own product list by oneInappID; when the
                    // product is unknown the button keeps its previous text.
                    IapResponse.Product product = OneStoreIapManger.Instance.GetProductInfo(_popupData.shopData.oneInappID);

                    if (product != null)
                    {
                        m_buyButton.SetValue(string.Format("KRW {0}", product.price));
                    }

                    // A discount is shown only when a nonzero FlatPrice exceeds PriceKRW; for
                    // example PriceKRW 2500 and FlatPrice 10000 give floor((1 - 0.25) * 100) = 75
                    // and the text " 75% OFF " with a space on each side. Otherwise the label is
                    // cleared.
                    if (_popupData.shopData.FlatPrice != 0 && _popupData.shopData.FlatPrice > _popupData.shopData.PriceKRW)
                    {
                        int percentage = Mathf.FloorToInt(( 1f - ( _popupData.shopData.PriceKRW / (float)_popupData.shopData.FlatPrice ) ) * 100);
                        
                        m_warnLabel.text = string.Format("{0}{1}% OFF{0}", " ", percentage);
                    }
                    else
                    {
                        m_warnLabel.text = string.Empty;
                    }
                }
                else
                {
					BillingManager.ProductDetailInfo productDetailInfo = BillingManager.GetProductDetailInfo(_popupData.shopData.inappID);
                    
                    m_buyButton.SetValue(string.Format("{0} {1}", productDetailInfo.priceCurrencyCode, productDetailInfo.price));
                    
                    // Same discount rule as the One store branch; only the source of the button
                    // price differs.
                    if (_popupData.shopData.FlatPrice != 0 && _popupData.shopData.FlatPrice > _popupData.shopData.PriceKRW)
                    {
                        int percentage = Mathf.FloorToInt(( 1f - ( _popupData.shopData.PriceKRW / (float)_popupData.shopData.FlatPrice ) ) * 100);
                        
                        m_warnLabel.text = string.Format("{0}{1}% OFF{0}", " ", percentage);
                    }
                    else
                    {
                        m_warnLabel.text = string.Empty;
                    }                    
                }
            }

            // Up to three distinct item ids, with 0 meaning an empty slot, and running totals of
            // gold and diamonds across every reward of the package.
            int existItemDataID_1 = 0;
            int existItemDataID_2 = 0;
            int existItemDataID_3 = 0;
            
            int existGold = 0;
            int existCrystal = 0;

            // 아이템
            for (int i = 0; i < _popupData.shopData.RewardIDs.Length; i++)
            {
                // Diamond and gold values are summed; an item counts only when its Value is 1 and
                // its id differs from the ids already taken, and any other reward type is ignored.
                PackageData data = PackageTable.GetData(_popupData.shopData.RewardIDs[i]);

                if (data.Type == MessageTakeType.diamond)
                {
                    existCrystal += data.Value;
                }
                else if (data.Type == MessageTakeType.item)
                {
                    // Slots fill in reward order; for example items A, A, B, C, D fill them with
                    // A, B and C, the repeated A is skipped and D is dropped.
                    if (data.Value == 1)
                    {
                        if (existItemDataID_1 == 0)
                        {
                            existItemDataID_1 = data.RewardID;
                        }
                        else
                        {
                            if (existItemDataID_1 != data.RewardID)
                            {
                                if (existItemDataID_2 == 0)
                                {
                                    existItemDataID_2 = data.RewardID;
                                }
                                else
                                {
                                    if (existItemDataID_2 != data.RewardID)
                                    {
                                        if (existItemDataID_3 == 0)
                                        {
                                            existItemDataID_3 = data.RewardID;
                                        }
                                    }
                                }
                            }   
                        }
                    }
                }
                else if (data.Type == MessageTakeType.gold)
                {
                    existGold += data.Value;
                }
            }

            if (m_itemSprite)
            {
                // The sprite is cleared first and then rendered with each found item in turn, so
                // the last found id's icon is the one left, for example B when only A and B were
                // found.
                m_itemSprite.Render(string.Empty);

                if (existItemDataID_1 != 0)
                {
                    ItemData itemData = ItemTable.GetData(existItemDataID_1);
                    
                    m_itemSprite.Render(itemData.IconFileName);

                    if (existItemDataID_2 != 0)
                    {
                        ItemData itemData2 = ItemTable.GetData(existItemDataID_2);
                        
                        m_itemSprite.Render(itemData2.IconFileName);
                        
                        if (existItemDataID_3 != 0)
                        {
                            ItemData itemData3 = ItemTable.GetData(existItemDataID_3);
                        
                            m_itemSprite.Render(itemData3.IconFileName);
                        }    
                    }
                }
                
            }

            
            
            // The diamond and gold totals go to a UILabel under each sprite; a package with none
            // of them shows 0.
            if (m_diamondSprite)
            {
                UILabel label = m_diamondSprite.GetComponentInChildren<UILabel>();
                if (label)
                {
                    label.text = existCrystal.ToString();
                }
            }

            if (m_goldSprite)
            {
                UILabel label = m_goldSprite.GetComponentInChildren<UILabel>();
                if (label)
                {
                    label.text = existGold.ToString();
                }
            }
            
            Refresh();
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }


    public override void Refresh()
    {
        base.Refresh();
        
        if (m_popupData)
        {

            Product product = null;
            // Products is looked up both by key and by index; when the key is missing, the loop
            // scans the entries with integer keys and matches them on productID.
            if (DDUser.Instance.Products.ContainsKey(m_popupData.shopData.id))
            {
                product = DDUser.Instance.Products[m_popupData.shopData.id];
            }
            else
            {
                if (DDUser.Instance.Products != null)
                {
                    for (int i = 0; i < DDUser.Instance.Products.Count; i++)
                    {
                        Product _product = new List<Product>(DDUser.Instance.Products.Values)[i];

                        // The first value whose productID equals the shop id is taken when the id
                        // is not a key.
                        if (_product.productID == m_popupData.shopData.id)
                        {
                            product = _product;
                            break;
                        }
                    }
                }   
            }
            
            {
                // A LimitCount of zero or less means the package has no purchase limit.
                bool isUnlimited = m_popupData.shopData.LimitCount <= 0;
                
                if (m_buyButton)
                {
                    // Enabled when never bought, unlimited, or below the limit; for example
                    // LimitCount 3 with buyCount 3 disables it.
                    m_buyButton.Enabled = product == null || (product != null && (isUnlimited || (product.buyCount  < m_popupData.shopData.LimitCount)));
                }

                if (m_unlimitLabel)
                {
                    // m_unlimitLabel and the price label show opposite states: the first only when
                    // a limited package has reached its limit, the second in every other case.
                    m_unlimitLabel.cachedGameObject.SetActive(!isUnlimited && product != null && (product.buyCount >= m_popupData.shopData.LimitCount));
                }

                if (m_priceLabel)
                {
                    m_priceLabel.cachedGameObject.SetActive(isUnlimited || (product == null || (product != null && (product.buyCount < m_popupData.shopData.LimitCount))));
                }      
                
                if (m_receiveLabel)
                {
                    // Day-limited packages and packages not yet bought show the time text; a
                    // bought package without a day limit shows buyCount over LimitCount, for
                    // example 1 / 3.
                    if (m_popupData.shopData.GetLimitDay() > 0)
                    {
                        m_limitCountLabel.text = GetLimitTimeText();
                    }
                    else if (product == null)
                    {
                        m_limitCountLabel.text = GetLimitTimeText();
                    }
                    else
                    {
                        m_limitCountLabel.text = string.Format("{0} / {1}", product.buyCount , m_popupData.shopData.LimitCount);
                        
                    }
                }

                if (m_receiveObj)
                {
                    // Shown under the same condition as m_unlimitLabel, once a limited package
                    // reaches its limit.
                    m_receiveObj.SetActive(!isUnlimited && (product != null && (product.buyCount >= m_popupData.shopData.LimitCount)));
                }
            }
        }
    }

    /// <summary>
    /// Nothing happens without popup data. The One store path continues only on result code "0000";
    /// a null or other response ends without Refresh or buyCallback.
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
                            // The store transaction id goes as receipt and the store receipt as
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
                                // On server success the purchase is logged to Adbrix in KRW under
                                // the store transaction id.
                                if (data.Get("success") != null && data.GetInt("success") == 1)
                                {
                                    IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.purchase(response.result.txid, m_popupData.shopData.inappID, m_popupData.shopData.inappID, m_popupData.shopData.PriceKRW, 1, IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.Currency.KR_KRW, String.Empty);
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
                // The indicator covers only the store request and is hidden as soon as the store
                // result arrives.
                CommonIndicatorManager.instance.Show();
                
                BillingManager.Purchase(m_popupData.shopData.inappID, result =>
                {
                    CommonIndicatorManager.instance.Hide();

                    SA.Common.Pattern.Singleton<DDWWW>.Instance.Purchase(m_popupData.shopData, result, (httpStatus, data) =>
                    {
                        // The buy sound plays on any server reply, before the success check.
                        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_buy.ToString(), false);
                    
                        if (data.Get("success") != null && data.GetInt("success") == 1)
                        {
                            // Only Google Play and App Store builds log the purchase to analytics,
                            // each through its own plugin.
                            if (Config.store == Config.Store.gplay)
                            {
                                IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.purchase(result.Google_PurchaseInfo.OrderId, m_popupData.shopData.inappID, m_popupData.shopData.inappID, m_popupData.shopData.PriceKRW, 1, IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.Currency.KR_KRW, String.Empty);
                            }
                            else if (Config.store == Config.Store.App)
                            {
                                string krCurrency = AdBrixPluginIOS.AdBrixCurrencyName(1);
                                AdBrixPluginIOS.Purchase(m_popupData.shopData.inappID, m_popupData.shopData.PriceKRW, krCurrency, String.Empty);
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

    /// <summary>
    /// Builds the remaining-time text: days for day-limited packages, otherwise hours and minutes
    /// from the time left until the sale's DateEnd.
    /// </summary>
    public string GetLimitTimeText()
    {
        // Stays empty when there is no popup data.
        string limitTimeText = string.Empty;
        
        if (m_popupData)
        {
            Product product = null;
            // Only the keyed Products lookup is used here, without Refresh's productID scan, so a
            // product found only by that scan is treated as not bought.
            if (DDUser.Instance.Products.ContainsKey(m_popupData.shopData.id))
            {
                product = DDUser.Instance.Products[m_popupData.shopData.id];
            }

            if (product != null)
            {
                if (m_popupData.shopData.GetLimitDay() > 0)
                {
                    int maxDay = m_popupData.shopData.GetLimitDay();
                    
                    // Days count from the purchase's dateCreated; with maxDay 7 and 4.5 days left,
                    // dt.Days is 4 and the text receives 3 and 7.
                    DateTime endDate = product.dateCreated.AddDays(maxDay);
                    TimeSpan dt = endDate - Timef.time;
                    
                    limitTimeText = string.Format(LangPack.Get("LimitDays"), maxDay - dt.Days, maxDay );
                }
                else
                {
                    // Example: 5700 seconds left until DateEnd are 95 minutes,
                    // shown as 1 hour 35 minutes.
                    int valminute = Mathf.FloorToInt((float)(m_popupData.shopData.DateEnd - Timef.time).TotalMinutes);
                    int valhour = Mathf.FloorToInt( valminute / 60f );

                    // With fewer than 60 minutes left, including a negative count after DateEnd
                    // where valhour is also negative, only the minutes form is used.
                    if (valhour > 0)
                    {
                        limitTimeText = string.Format(LangPack.Get("HoursRemaining"), valhour,  valminute - ( valhour * 60 ) );
                    }
                    else
                    {
                        limitTimeText = string.Format(LangPack.Get("MinutesRemaining"), valminute);
                    }
                }    
            }
            else
            {
                if (m_popupData.shopData.GetLimitDay() > 0)
                {
                    // A day-limited package that has not been bought yet shows 0 of its day count.
                    limitTimeText = string.Format(LangPack.Get("LimitDays"), 0, m_popupData.shopData.GetLimitDay() );
                }
                else
                {
                    // Before purchase the full sale period is passed as fractional hours, for example
                    // 5400 seconds becomes 1.5, and no minutes argument is given.
                    limitTimeText = string.Format(LangPack.Get("HoursRemaining"), (float)(m_popupData.shopData.DateEnd - m_popupData.shopData.DateStart).TotalHours );
                }
            }
        }
        
        

        return limitTimeText;
    }
}

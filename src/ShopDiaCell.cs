/*
 * Shop cell for real-money products. For layout, the oneStore build shows "KRW" and the price from
 * OneStoreIapManger, and other builds show BillingManager's currency code and price. A click runs
 * that store's payment flow and, after payment, sends the receipt to the server. When the server
 * answers with success 1, the purchase is reported through the Adbrix plugin.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopDiaCell : AbstractShopCell {
    
    override protected void _SetLayout() {
        base._SetLayout();
        if(Data) {
            if (m_button) {
                if (Config.store == Config.Store.oneStore) {
                    var product = OneStoreIapManger.Instance.GetProductInfo(Data.oneInappID);
                    if (product != null) {
                        // When no product info is found, the button keeps its previous value.
                        m_button.SetValue(string.Format("KRW {0}", product.price));
                    }
                } else {
                    BillingManager.ProductDetailInfo detailInfo = BillingManager.GetProductDetailInfo(Data.inappID);
                    // The button shows the currency code, a space, then the price.
                    m_button.SetValue(string.Format("{0} {1}", detailInfo.priceCurrencyCode, detailInfo.price));
                }
            }
        }
    }
        
    public override void onClick() {
        if(Data) {
            if (Config.store == Config.Store.oneStore) {
                OneStoreIapManger.Instance.RequestPaymenet(Data, (respone) => {
                    // Only a non-null response with result code "0000" posts the purchase. Any
                    // other outcome ends the flow here.
                    if (respone != null && respone.result != null && respone.result.code == "0000") {
                        // txid is sent as receipt and the store receipt as signdata, and number is
                        // always 1.
                        DDWWW.Instance.Post(Config.URL_PRODUCT_BUY, new Dictionary<string, object> {
                            { "productId", Data.id},
                            { "number",  1},
                            { "store", Config.store.ToString()},
                            { "receipt", respone.result.txid },
                            { "signdata", respone.result.receipt },
                        }, delegate (DDWWW.HttpStatus httpStatus, JSONObject data) {
                            if (data.Get("success") != null && data.GetInt("success") == 1) {
                                IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.purchase(respone.result.txid, Data.inappID, Data.inappID, Data.PriceKRW, 1, IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.Currency.KR_KRW, string.Empty);
                            }
                        }, true);
                    }
                });
            } else {
                CommonIndicatorManager.instance.Show();
                BillingManager.Purchase(Data.inappID, delegate (UM_PurchaseResult result) {
                    // The indicator is hidden as soon as the store returns, before the server
                    // call, whatever the result.
                    CommonIndicatorManager.instance.Hide();
                    DDWWW.Instance.Purchase(Data, result, delegate (DDWWW.HttpStatus httpStatus, JSONObject data) {
                        if (data.Get("success") != null && data.GetInt("success") == 1) {
                            // gplay reports the Google order ID with a KRW price, App reports
                            // through the iOS plugin, and other stores report nothing.
                            if (Config.store == Config.Store.gplay) {
                                IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.purchase(result.Google_PurchaseInfo.OrderId, Data.inappID, Data.inappID, Data.PriceKRW, 1, IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.Currency.KR_KRW, string.Empty);
                            } else if (Config.store == Config.Store.App) {
                                string currency = AdBrixPluginIOS.AdBrixCurrencyName(1);
                                AdBrixPluginIOS.Purchase(Data.inappID, Data.PriceKRW, currency, "");
                            }
                        }
                    });
                });
            }
        }
    }
}

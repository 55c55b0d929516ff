using System;
using UnityEngine;

/// <summary>
/// In-app purchases through Ultimate Mobile (Google Play / App Store). Prices come from the shop table.
/// </summary>
public static class BillingManager
{
    public class ProductDetailInfo
    {
        public string price = string.Empty;
        public string priceCurrencyCode = "KRW";
    }

    public static void init()
    {
        UM_InAppPurchaseManager.Connect();
    }

    public static void Purchase(string productId, Action<UM_PurchaseResult> callback)
    {
        UM_InAppPurchaseManager.Purchase(productId, callback);
    }

    /// <summary>
    /// Never null, so a cell can always write its price label.
    /// </summary>
    public static ProductDetailInfo GetProductDetailInfo(string productId)
    {
        ProductDetailInfo info = new ProductDetailInfo();
        foreach (ShopData data in ShopTable.Datas)
        {
            if (data.inappID == productId)
            {
                info.price = string.Format("{0:#,0}", data.PriceKRW);
                break;
            }
        }
        return info;
    }
}

using System;
using System.Collections.Generic;

/// <summary>
/// ONE store payments; product prices come from the shop table by ONE store id.
/// </summary>
public class OneStoreIapManger
{
    private static OneStoreIapManger s_instance;

    public static OneStoreIapManger Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new OneStoreIapManger();
            }
            return s_instance;
        }
    }

    Dictionary<string, IapResponse.Product> m_products = new Dictionary<string, IapResponse.Product>();

    /// <summary>
    /// Runs before the shop table is loaded, so products are looked up when first asked for.
    /// </summary>
    public void Init()
    {
        m_products.Clear();
    }

    public IapResponse.Product GetProductInfo(string id)
    {
        IapResponse.Product product = null;
        if (string.IsNullOrEmpty(id) || m_products.TryGetValue(id, out product))
        {
            return product;
        }
        foreach (ShopData data in ShopTable.Datas)
        {
            if (data.oneInappID == id)
            {
                product = new IapResponse.Product();
                product.id = id;
                product.price = data.PriceKRW.ToString();
                m_products[id] = product;
                break;
            }
        }
        return product;
    }

    public void RequestPaymenet(ShopData shopData, Action<IapResponse> callback)
    {
        OneStoreIap.RequestPayment(shopData.oneInappID, callback);
    }
}

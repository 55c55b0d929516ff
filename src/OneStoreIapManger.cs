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

    public void Init()
    {
        m_products.Clear();
        foreach (ShopData data in ShopTable.Datas)
        {
            if (!string.IsNullOrEmpty(data.oneInappID))
            {
                IapResponse.Product product = new IapResponse.Product();
                product.id = data.oneInappID;
                product.price = data.PriceKRW.ToString();
                m_products[data.oneInappID] = product;
            }
        }
    }

    public IapResponse.Product GetProductInfo(string id)
    {
        IapResponse.Product product;
        if (id != null && m_products.TryGetValue(id, out product))
        {
            return product;
        }
        return null;
    }

    public void RequestPaymenet(ShopData shopData, Action<IapResponse> callback)
    {
        OneStoreIap.RequestPayment(shopData.oneInappID, callback);
    }
}

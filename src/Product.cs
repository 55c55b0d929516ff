/*
 * Holds a product's id, buy count and creation time read from JSON; Update always overwrites the
 * id but changes the other two only when their keys are present.
 */
using System;

public class Product : Nullable
{
    public int productID { get; protected set; }
    public int buyCount { get; protected set; }
    public DateTime dateCreated { get; protected set; }

    public Product(int productid, int buycount)
    {
    }

    public Product(JSONObject obj)
    {
        Update(obj);
    }

    public void Update(JSONObject obj)
    {
        productID = obj.GetInt("productId");

        if (obj.Get("buyCount") != null)
        {
            buyCount = obj.GetInt("buyCount");
        }
        if (obj.Get("dateCreated") != null)
        {
            dateCreated = DateTime.Parse(obj.GetString("dateCreated"));
        }
    }
}

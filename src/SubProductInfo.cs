/*
 * Holds a product record read from JSON: its product id, creation date, take count, lists of
 * active and taken ids, and the last receive date.
 */
using System;
using System.Collections.Generic;

public class SubProductInfo : Nullable
{
	public int      productId	{ get; protected set; }
    public DateTime DateCreated { get; protected set; }
    public int      takeCount { get; protected set; }
    public List<int> activeIds = new List<int>();
    public List<int> takeIds   = new List<int>();
    public DateTime lastReceiveDate = DateTime.MinValue;
  
    public SubProductInfo(JSONObject obj)
    {
        Update(obj);
    }
    
    /// <summary>
    /// Only keys present in the JSON are applied; lists are replaced by the parsed ones rather than
    /// merged, and lastReceiveDate stays DateTime.MinValue until a value arrives.
    /// </summary>
    public void Update(JSONObject obj)
    {
		if(obj.Get("productId")!=null){
			productId	= obj.GetInt("productId");
		}
        if (obj.Get("activeIds") != null)
        {
            activeIds = obj.GetIntList("activeIds");
        }
        if (obj.Get("takeIds") != null)
        {
            takeIds = obj.GetIntList("takeIds");
        }
        if (obj.Get("DateCreated") != null)
        {
            DateCreated = DateTime.Parse(obj.GetString("DateCreated")); 
        }
        if (obj.Get("lastReceiveDate") != null)
        {
            lastReceiveDate = DateTime.Parse(obj.GetString("lastReceiveDate")); 
        }
		if(obj.Get ("takeCount") != null){
			takeCount = obj.GetInt("takeCount");
		}
    }
}

/*
 * Holds one hire entry built from JSON. Update copies only the keys present in the object, so a
 * partial payload keeps the earlier values of every other field.
 */
using UnityEngine;

public class Hire : Nullable
{
    public Hire(JSONObject data)
    {
		Update(data);
    }
       
    public void Update(JSONObject data)
    {
        if (null != data.Get("id"))
        {
            this.id = data.GetInt("id");
        }
        if (null != data.Get("dragonId"))
        {
            this.dragonId = data.GetInt("dragonId");
        }
        if (null != data.Get("reinforcement"))
        {
            this.reinforcement = data.GetInt("reinforcement");
        }
        if (null != data.Get("remainPersuadeCount"))
        {
            this.remainPersuadeCount = data.GetInt("remainPersuadeCount");
        }
        if (null != data.Get("price"))
        {
            this.price = data.GetInt("price");
        }
        // success is read as a boolean and sale as a float; every other field is an integer.
        if (null != data.Get("success"))
        {
            this.success = data.GetBoolean("success");
        }
        if (null != data.Get("index"))
        {
            this.index = data.GetInt("index");
        }
        if (null != data.Get("sale"))
        {
            this.sale = data.GetFloat("sale");
        }
    }

    /// <summary>
    /// Setters are protected, so outside a subclass these values change only through Update.
    /// </summary>
    public int id
    { 
        get; protected set; 
    }
    public int dragonId
    { 
        get; protected set; 
    }
    public int reinforcement
    { 
        get; protected set; 
    }
    public int remainPersuadeCount
    { 
        get; protected set; 
    }
    public int price
    { 
        get; protected set; 
    }
    public bool success
    { 
        get; protected set; 
    }
    public int index
    { 
        get; protected set; 
    }
    public float sale
    { 
        get; protected set; 
    }
}

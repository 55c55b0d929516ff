/*
 * Abstract base with a CSecureVar-backed id and abstract Init and Update for JSON data.
 */
using System;
using CytaVan;


[Serializable]
public abstract class Entity : ListDataBase
{
    protected CSecureVar<int> se_id = new CSecureVar<int>();

    
    public int id
    {
        get
        {
            return se_id.Get();
        }

        protected set
        {
            se_id.Set(value);
        }
    }

    public Entity(JSONObject data = null)
    {
        // Init runs here before any derived constructor body, so subclasses that need set-up first
        // pass null.
        if (data != null)
        {
            Init(data);
        }
    }

    public abstract void Init(JSONObject data);
    public abstract void Update(JSONObject data);
}

/*
 * A game data record with a numeric id and a name and description in several languages, filled
 * from a JSONObject. Init and Update both run setDatas, which rewrites every field. The name and
 * descript getters pick the field matching LangPack.langType when they are read.
 */
using UnityEngine;
using CytaVan;

[System.Serializable]
public class RHEntity : ListDataBase
{
    /// <summary>
    /// Fallback name, returned for any language without its own field below.
    /// </summary>
    protected string m_name = string.Empty;
    //  english
    protected string m_name_eng = string.Empty;
    //  japen
    protected string m_name_jpn = string.Empty;
    //  chi_s
    protected string m_name_chi_s = string.Empty;
    //  chi_t
    protected string m_name_chi_t = string.Empty;
    //  spain
    protected string m_name_spa = string.Empty;
    //  germany
    protected string m_name_ger = string.Empty;
    //  france
    protected string m_name_fre = string.Empty;

    /// <summary>
    /// Fallback description, used like m_name for languages without their own field.
    /// </summary>
    public string m_desc = string.Empty;
    public string m_desc_eng = string.Empty;
    public string m_desc_jpn = string.Empty;
    public string m_desc_chi_s = string.Empty;
    public string m_desc_chi_t = string.Empty;
    public string m_desc_spa = string.Empty;
    public string m_desc_ger = string.Empty;
    public string m_desc_fre = string.Empty;

    /// <summary>
    /// The id is held in a CSecureVar so it stays obscured in memory; it reads 0 until set.
    /// </summary>
    protected CytaVan.CSecureVar<int> se_id = new CSecureVar<int>();

    /// <summary>
    /// With no data, Init is skipped and the entity keeps empty strings and an id of 0.
    /// </summary>
    public RHEntity(JSONObject data=null)
    {
        if(data!=null){
            Init(data);
        }
    }

    public int id
    {
        get
        {
            return se_id.Get();
        }
        // Writable only by this class and subclasses, so the id normally comes from setDatas.
        protected set
        {
            se_id.Set(value);
        }
    }
    public virtual string name
    {
        // LangPack.langType is read on every call, so a language switch takes effect without
        // reloading.
        get
        {
            // Any langType value not listed below gets m_name. An empty language field is returned
            // as is, without falling back to m_name.
            if(LangPack.langType == LangPack.LangType.CHI_S)
            {
                return m_name_chi_s;
            }
            else if (LangPack.langType == LangPack.LangType.CHI_T)
            {
                return m_name_chi_t;
            }
            else if (LangPack.langType == LangPack.LangType.JPN)
            {
                return m_name_jpn;
            }
            else if (LangPack.langType == LangPack.LangType.ENG)
            {
                return m_name_eng;
            }
            else if (LangPack.langType == LangPack.LangType.SPA)
            {
                return m_name_spa;
            }
            else if (LangPack.langType == LangPack.LangType.GER)
            {
                return m_name_ger;
            }
            else if (LangPack.langType == LangPack.LangType.FRE)
            {
                return m_name_fre;
            }
            else
            {
                return m_name;
            }
        }

    } 
    public virtual string descript
    {
        get
        {
            // Same selection as name, with m_desc as the fallback.
            if (LangPack.langType == LangPack.LangType.CHI_S)
            {
                return m_desc_chi_s;
            }
            else if (LangPack.langType == LangPack.LangType.CHI_T)
            {
                return m_desc_chi_t;
            }
            else if (LangPack.langType == LangPack.LangType.JPN)
            {
                return m_desc_jpn;
            }
            else if (LangPack.langType == LangPack.LangType.ENG)
            {
                return m_desc_eng;
            }
            else if (LangPack.langType == LangPack.LangType.SPA)
            {
                return m_desc_spa;
            }
            else if (LangPack.langType == LangPack.LangType.GER)
            {
                return m_desc_ger;
            }
            else if (LangPack.langType == LangPack.LangType.FRE)
            {
                return m_desc_fre;
            }
            else
            {
                return m_desc;
            }
        }
    }

    /// <summary>
    /// Virtual so subclasses can extend loading; an override that skips the base call leaves these
    /// fields unset.
    /// </summary>
    public virtual void Init(JSONObject data)
    {
        setDatas(data);
    }

    /// <summary>
    /// Same as Init: fields absent from the new data are reset to empty rather than kept.
    /// </summary>
    public virtual void Update(JSONObject data){
        setDatas(data);
    }

    void setDatas(JSONObject data){
		// 9999 is passed as the fallback for a missing ID key.
		id = data.GetInt("ID", 9999);

        // Each key is read only if present, and an absent key clears the field. The two-character
        // sequence backslash-n becomes a real line break, so A\nB in the data becomes two lines.
        if (data.Get("Name") != null)
            m_name = data.GetString("Name").Replace("\\n", "\n");
        else
            m_name = string.Empty;

        if (data.Get("Name_ENG") != null)
            m_name_eng = data.GetString("Name_ENG").Replace("\\n", "\n");
        else
            m_name_eng = string.Empty;

        if (data.Get("Name_JPN") != null)
            m_name_jpn = data.GetString("Name_JPN").Replace("\\n", "\n");
        else
            m_name_jpn = string.Empty;

        if (data.Get("Name_CHI_S") != null)
            m_name_chi_s = data.GetString("Name_CHI_S").Replace("\\n", "\n");
        else
            m_name_chi_s = string.Empty;

        if (data.Get("Name_CHI_T") != null)
            m_name_chi_t = data.GetString("Name_CHI_T").Replace("\\n", "\n");
        else
            m_name_chi_t = string.Empty;

        if (data.Get("Name_SPA") != null)
            m_name_spa = data.GetString("Name_SPA").Replace("\\n", "\n");
        else
            m_name_spa = string.Empty;

        if (data.Get("Name_GER") != null)
            m_name_ger = data.GetString("Name_GER").Replace("\\n", "\n");
        else
            m_name_ger = string.Empty;

        if (data.Get("Name_FRE") != null)
            m_name_fre = data.GetString("Name_FRE").Replace("\\n", "\n");
        else
            m_name_fre = string.Empty;

        // Description keys mirror the name keys, with Desc in place of Name.
        if (data.Get("Desc") != null)
            m_desc = data.GetString("Desc").Replace("\\n", "\n");
        else
            m_desc = string.Empty;

        if (data.Get("Desc_ENG") != null)
            m_desc_eng = data.GetString("Desc_ENG").Replace("\\n", "\n");
        else
            m_desc_eng = string.Empty;

        if (data.Get("Desc_JPN") != null)
            m_desc_jpn = data.GetString("Desc_JPN").Replace("\\n", "\n");
        else
            m_desc_jpn = string.Empty;

        if (data.Get("Desc_CHI_S") != null)
            m_desc_chi_s = data.GetString("Desc_CHI_S").Replace("\\n", "\n");
        else
            m_desc_chi_s = string.Empty;

        if (data.Get("Desc_CHI_T") != null)
            m_desc_chi_t = data.GetString("Desc_CHI_T").Replace("\\n", "\n");
        else
            m_desc_chi_t = string.Empty;

        if (data.Get("Desc_SPA") != null)
            m_desc_spa = data.GetString("Desc_SPA").Replace("\\n", "\n");
        else
            m_desc_spa = string.Empty;

        if (data.Get("Desc_GER") != null)
            m_desc_ger = data.GetString("Desc_GER").Replace("\\n", "\n");
        else
            m_desc_ger = string.Empty;

        if (data.Get("Desc_FRE") != null)
            m_desc_fre = data.GetString("Desc_FRE").Replace("\\n", "\n");
        else
            m_desc_fre = string.Empty;
        
    }
}

/*
 * Holds one shop product row on top of RHEntity. setDatas runs after the base step on both Init
 * and Update. It reads file names, limits, prices, store ids, slash-separated id lists, enum
 * settings given as strings, banner texts in eight language columns, and start and end dates.
 * BannerDesc picks the banner text for the current LangPack language, and GetLimitDay turns the
 * LimitType code into a day count. When a key is missing, some fields keep their old value and
 * others are reset, so a partial Update behaves differently from field to field.
 */
using UnityEngine;

public class ShopData : RHEntity
{
    public enum Type
    {
        Item,
        Gold,
        Diamond,
        Package,
        None,
    }

    public enum ValueType
    {
        Random,
        ScopeRandom,
        Fiexd,
        None,
    }

    public enum ProductType
    {
        Repeat,
        Period,
        Once,
        None,
    }

    public enum PopupType
    {
        Normal,
        Goal,
        EqualRepeat,
        None,
    }
    /// <summary>
    /// Per-language banner texts. setDatas sets each one to an empty string when its key is
    /// missing, so an Update that lacks a column clears that language's text instead of keeping the
    /// old one.
    /// </summary>
    public string m_bannerDesc;
    public string m_bannerDesc_eng;
    public string m_bannerDesc_jpn;
    public string m_bannerDesc_chi_s;
    public string m_bannerDesc_chi_t;
    public string m_bannerDesc_spa;
    public string m_bannerDesc_ger;
    public string m_bannerDesc_fre;

    public ShopData.Type type { get; protected set; }
    public string IconFileName { get; protected set; }
    public string BgFileName { get; protected set; }
    public int LimitType { get; protected set; }
    public int LimitCount { get; protected set; }
    /// <summary>
    /// Values, RewardIDs and SubRewardIDs stay null until a row supplies a non-empty
    /// slash-separated string. They keep their last arrays when a later Update leaves the key out.
    /// </summary>
    public int[] Values { get; protected set; }
    public PriceType priceType { get; protected set; }
    public float Price { get; protected set; }
    public int PriceKRW { get; protected set; }
    public int FlatPrice { get; protected set; }
    public string inappID { get; protected set; }
    public string oneInappID { get; protected set; }
    public string TagImageFile { get; protected set; }
    public int[] RewardIDs { get; protected set; }
    public int[] SubRewardIDs { get; protected set; }
    public PopupType popupType { get; protected set; }
    public int Index { get; protected set; }
    public ProductType productType { get; protected set; }
    /// <summary>
    /// Both dates are System.DateTime.MinValue when the row has no such key.
    /// </summary>
    public System.DateTime DateStart { get; protected set; }
    public System.DateTime DateEnd { get; protected set; }

    /// <summary>
    /// Compares LangPack.langType against seven languages in turn and returns the matching field.
    /// Any other language falls back to m_bannerDesc, the text read from the plain BannerDesc key.
    /// </summary>
    public virtual string BannerDesc{
        get{
			if (LangPack.langType == LangPack.LangType.CHI_S)
            {
                return m_bannerDesc_chi_s;
            }
            if (LangPack.langType == LangPack.LangType.CHI_T)
            {
                return m_bannerDesc_chi_t;
            }
            if (LangPack.langType == LangPack.LangType.JPN)
            {
                return m_bannerDesc_jpn;
            }
            if (LangPack.langType == LangPack.LangType.ENG)
            {
                return m_bannerDesc_eng;
            }
            if (LangPack.langType == LangPack.LangType.SPA)
            {
                return m_bannerDesc_spa;
            }
            if (LangPack.langType == LangPack.LangType.GER)
            {
                return m_bannerDesc_ger;
            }
            if (LangPack.langType == LangPack.LangType.FRE)
            {
                return m_bannerDesc_fre;
            }
			return m_bannerDesc;
        }
    }

    public ShopData(JSONObject data = null) : base(null)
    {
        if (data != null)
            Init(data);
    }

    public override void Init(JSONObject data)
    {
        base.Init(data);
        setDatas(data);
    }

    public override void Update(JSONObject data)
    {
        base.Update(data);
        setDatas(data);
    }

    void setDatas(JSONObject data)
    {
        // These are read unconditionally, so every Update overwrites them even when the new data
        // lacks the key.
        IconFileName = data.GetString("IconFileName");
        BgFileName = data.GetString("BgFileName");
        // Type, PriceType, PopupType and ProductType arrive as strings and are turned into enum
        // values by Util.Parse.
        type = Util.Parse<Type>(data.GetString("Type"));
        LimitType = data.GetInt("LimitType");
        LimitCount = data.GetInt("LimitCount");
        priceType = Util.Parse<PriceType>(data.GetString("PriceType"));
        Price = data.GetFloat("Price");
        PriceKRW = data.GetInt("PriceKRW");
        FlatPrice = data.GetInt("FlatPrice");
        inappID = data.GetString("inappID");
        oneInappID = data.GetString("oneInappID");
        TagImageFile = data.GetString("TagImageFile");
        // The length test keeps an empty string away from Split, which would return one empty
        // token that int.Parse rejects. For example, "3/500/1000" becomes {3, 500, 1000}.
        if (data.Get("Values") != null && 0 < data.GetString("Values").Length)
        {
            string[] s = data.GetString("Values").Split('/');
            Values = new int[s.Length];
            if (0 < s.Length)
            {
                for (int i = 0; i < s.Length; i++)
                {
                    Values[i] = int.Parse(s[i]);
                }
            }
        }
        if (data.Get("RewardIDs") != null && 0 < data.GetString("RewardIDs").Length)
        {
            string[] s = data.GetString("RewardIDs").Split('/');
            RewardIDs = new int[s.Length];
            if (0 < s.Length)
            {
                for (int i = 0; i < s.Length; i++)
                {
                    RewardIDs[i] = int.Parse(s[i]);
                }
            }
        }
        if (data.Get("SubRewardIDs") != null && 0 < data.GetString("SubRewardIDs").Length)
        {
            string[] s = data.GetString("SubRewardIDs").Split('/');
            SubRewardIDs = new int[s.Length];
            if (0 < s.Length)
            {
                for (int i = 0; i < s.Length; i++)
                {
                    SubRewardIDs[i] = int.Parse(s[i]);
                }
            }
        }
        // PopupType, Index and ProductType change only when their key is present, so a partial
        // Update keeps their earlier values. The banner texts and dates below are reset instead.
        if (data.Get("PopupType") != null)
        {
            popupType = Util.Parse<PopupType>(data.GetString("PopupType"));
        }
        if (data.Get("Index") != null)
        {
            Index = data.GetInt("Index");
        }
        if (data.Get("ProductType") != null)
        {
            productType = Util.Parse<ProductType>(data.GetString("ProductType"));
        }
        if (data.Get("BannerDesc") != null)
        {
            // The source text holds a backslash and an n as two separate characters, and Replace
            // turns each such pair into a real line break. For example, the text Sale\nToday with
            // a literal backslash is shown on two lines.
            m_bannerDesc = data.GetString("BannerDesc").Replace("\\n", "\n");
        }
        else
        {
            m_bannerDesc = string.Empty;
        }
        if (data.Get("BannerDesc_ENG") != null)
        {
            m_bannerDesc_eng = data.GetString("BannerDesc_ENG").Replace("\\n", "\n");
        }
        else
        {
            m_bannerDesc_eng = string.Empty;
        }
        if (data.Get("BannerDesc_JPN") != null)
        {
            m_bannerDesc_jpn = data.GetString("BannerDesc_JPN").Replace("\\n", "\n");
        }
        else
        {
            m_bannerDesc_jpn = string.Empty;
        }
        if (data.Get("BannerDesc_CHI_S") != null)
        {
            m_bannerDesc_chi_s = data.GetString("BannerDesc_CHI_S").Replace("\\n", "\n");
        }
        else
        {
            m_bannerDesc_chi_s = string.Empty;
        }
        if (data.Get("BannerDesc_CHI_T") != null)
        {
            m_bannerDesc_chi_t = data.GetString("BannerDesc_CHI_T").Replace("\\n", "\n");
        }
        else
        {
            m_bannerDesc_chi_t = string.Empty;
        }
        if (data.Get("BannerDesc_SPA") != null)
        {
            m_bannerDesc_spa = data.GetString("BannerDesc_SPA").Replace("\\n", "\n");
        }
        else
        {
            m_bannerDesc_spa = string.Empty;
        }
        if (data.Get("BannerDesc_GER") != null)
        {
            m_bannerDesc_ger = data.GetString("BannerDesc_GER").Replace("\\n", "\n");
        }
        else
        {
            m_bannerDesc_ger = string.Empty;
        }
        if (data.Get("BannerDesc_FRE") != null)
        {
            m_bannerDesc_fre = data.GetString("BannerDesc_FRE").Replace("\\n", "\n");
        }
        else
        {
            m_bannerDesc_fre = string.Empty;
        }
        if (data.Get("DateStart") != null)
        {
            // DateTime.Parse follows the current culture's date format and throws a
            // FormatException when the text cannot be read as a date.
            DateStart = System.DateTime.Parse(data.GetString("DateStart"));
        }
        else
        {
            DateStart = System.DateTime.MinValue;
        }
        if (data.Get("DateEnd") != null)
        {
            DateEnd = System.DateTime.Parse(data.GetString("DateEnd"));
        }
        else
        {
            DateEnd = System.DateTime.MinValue;
        }
    }

    /// <summary>
    /// Maps LimitType codes to day counts: 1 gives 1, 2 gives 28 and 4 gives 7. Every other value,
    /// including 0 and 3, gives 0.
    /// </summary>
    public int GetLimitDay()
    {
        if (LimitType == 1)
        {
            return 1;
        }
        if (LimitType == 2)
        {
            return 28;
        }
        if (LimitType == 4)
        {
            return 7;
        }
        return 0;
    }
}

/*
 * Loads a tab-separated localization table, keeps only the current language's column, and serves
 * strings and fonts from static caches. The first row is the header; each later row goes through
 * ParseData and Parse into one shared dictionary, so the header must be set before any row and is
 * cleared after loading. The language is the integer preference from PlayerPrefsManager, cast to
 * either enum. Changing language updates the preference, reloads the table and broadcasts
 * "OnChangeLang"; the toggle form also unloads other languages' text atlases.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Text;
using System;

public static class LangPack
{
    private static System.IO.TextReader _reader;
    /// <summary>
    /// Column names from the table's first row; Parse uses them to tell the key column from the
    /// language columns.
    /// </summary>
    private static string[] _Header;
    /// <summary>
    /// Format strings whose {0} takes a LangType name, e.g. "Lobby_Text_ENG".
    /// </summary>
    public static string[] atlasName = new string[]{"Lobby_Text_{0}", "Ingame_Text_{0}"};

    public static LangType langType
    {
        get { return (LangType)PlayerPrefsManager.GetLang(); }
    }

    public static LangCode langCode
    {
        get { return (LangCode)PlayerPrefsManager.GetLang(); }
    }

    /// <summary>
    /// index = Lang ID
    /// value = font name
    /// </summary>
    static Dictionary<string, string> _fontNames = new Dictionary<string, string>()
    {
        { "KOR",    "NotoSansKR-Bold"   },
        { "ENG",    "NotoSans-Bold"     },
        { "CHI_T",  "NotoSansTC-Bold"   },
        { "CHI_S",  "NotoSansTC-Bold"   },
        { "JPN",    "NotoSans-Bold"     },
        { "SPA",    "NotoSans-Bold"     },
        { "FRE",    "NotoSans-Bold"     },
        { "GER",    "NotoSans-Bold"     },
                                                                                       
    };
    /// <summary>
    /// Only fonts found in Resources get an entry, keyed by the same language names.
    /// </summary>
    static Dictionary<string, Font> mFonts = new Dictionary<string, Font>();

    public static Dictionary<string, Font> fonts { get { return mFonts; } }

    /// <summary>
    /// Reads the table only from the Resources text asset of this name; the first line read becomes
    /// the header.
    /// </summary>
    public static void LoadLocalData(string name)
    {
        System.Text.StringBuilder fullPathBuilder = new System.Text.StringBuilder();
        fullPathBuilder.Append(Application.temporaryCachePath);
        fullPathBuilder.Append("/Assets/");
        fullPathBuilder.Append(name);

        string filename = fullPathBuilder.ToString();
        //! load asset
        TextAsset asset = (TextAsset)Resources.Load(name, typeof(TextAsset)) as TextAsset;
        if (asset != null)
        {
            _reader = new StringReader(asset.text);
        }

        if (_reader == null)
        {
            Debug.LogError("File not found or not readable");
        }

        int cnt = 0;
        string data = _reader.ReadLine();
        while (data != null)
        {
            string[] splitDatas = data.Split('\t');            
            if (splitDatas.Length == 0) continue;

            if (!ParseData(splitDatas, cnt)) { }
            data = _reader.ReadLine();
            ++cnt;
        }
        _reader.Dispose();
        _reader = null;
    }
    /// <summary>
    /// Prefers a file at temporaryCachePath/Assets/name, falling back to the Resources text asset
    /// of that name, then parses the lines as LoadLocalData does.
    /// </summary>
    public static void LoadFile(string name)
    {

        System.Text.StringBuilder fullPathBuilder = new System.Text.StringBuilder();
        fullPathBuilder.Append(Application.temporaryCachePath);
        fullPathBuilder.Append("/Assets/");
        fullPathBuilder.Append(name);
        string filename = fullPathBuilder.ToString();

        //! not found on local temporary file
        if (!File.Exists(filename))
        {
            //! load asset
            TextAsset asset = (TextAsset)Resources.Load(name, typeof(TextAsset)) as TextAsset;
            if (asset != null)
            {
                _reader = new StringReader(asset.text);
            }

            if (_reader == null)
            {
                Debug.LogError("File not found or not readable");
            }
        }
        else
        {
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(filename);
            if (fileInfo != null && fileInfo.Exists)
            {
                _reader = fileInfo.OpenText();
            }
        }
        int cnt = 0;
        string data = _reader.ReadLine();
        while (data != null)
        {
            string[] splitDatas = data.Split('\t');            
            if (splitDatas.Length == 0) continue;

            if (!ParseData(splitDatas, cnt)) { }
            data = _reader.ReadLine();
            ++cnt;
        }
        _reader.Dispose();
        _reader = null;
    }    

    /// <summary>
    /// Saves the language, then reloads the table from "langs" so entries come from the new column,
    /// then broadcasts; reloading first means listeners read text in the new language.
    /// </summary>
    public static void ChangeLangType(LangType langType)
    {
        PlayerPrefsManager.SetLangType((int)langType);
        LoadTable();
        UIRoot.Broadcast("OnChangeLang");
    }

    public static void ChangeLangType()
    {
        PlayerPrefsManager.ToggleLang();        
        LoadTable();
        UIRoot.Broadcast("OnChangeLang");

        // Unloads each text atlas of every language but the new one: 2 atlas names times the 7
        // other languages from KOR to GER gives 14 unloads.
        for (int i = 0; i < atlasName.Length; ++i)
        {
            for (LangType langType = LangType.KOR; langType != LangType.OutOfIndex; ++langType)
            {
                if (LangPack.langType != langType)
                {
                    ResourcesManager.UnloadAtlasTexture(string.Format(atlasName[i], langType.ToString()));
                }
            }
        }
    }

    /// <summary>
    /// Load header first then other datas.
    /// </summary>
    public static bool ParseData(string[] inputData, int lineCount)
    {
        // The first line is stored as the header whatever it holds; later rows need a non-empty
        // column 0 to be parsed, and the callers ignore rejected rows.
        if (lineCount == 0)
        {
            _Header = inputData;
        }
        else
        {
            if (!VarifyKey(inputData[0])) { return false; }
            Parse(inputData);
        }
        return true;
    }

    #region FontCache
    /// <summary>
    /// While false, Get and the dictionary getter load the table lazily; fonts load only on the
    /// first table load.
    /// </summary>
    public static bool isLoadTable = false;

    /// <summary>
    /// Sets the language name that GetFont looks up, then loads "Langs" from Resources or "langs"
    /// through LoadFile.
    /// </summary>
    public static void LoadTable(bool isLocal = false)
    {
        mLanguage = ((LangType)PlayerPrefsManager.GetLang()).ToString();
		if (isLocal)
		{
            LoadLocalTable("Langs");
		}
		else 
		{
            LoadTable("langs");
		}
    }
    
    public static void LoadFont()
    {
        mFonts.Clear();
        foreach( KeyValuePair<string,string> pair in _fontNames )
        {
            Font font = (Font)Resources.Load(pair.Value, typeof(Font) );
            if ( font != null )
            {
                mFonts.Add( pair.Key, font );
            }
        }
    }

	/// <summary>
    /// Load table and select language.
	/// </summary>
	public static void LoadLocalTable(string fileName)
	{        
		if( !isLoadTable )
		{
			LoadFont();
		}
        // Cleared first because Parse never overwrites an existing key.
        if (mDictionary == null) { mDictionary = new Dictionary<string, string>(); }
        mDictionary.Clear(); 
        LoadLocalData(fileName);
        _Header = null;               
        isLoadTable = true;
        // With no "LangType" preference, the device language picks one; Simplified and plain
        // Chinese keep the ENG default, as does any unlisted language. ChangeLangType then saves
        // it and reloads from "langs" through LoadFile.
        if (PlayerPrefs.HasKey("LangType"))
        {
            mLanguage = ((LangType)PlayerPrefsManager.GetLang()).ToString();
        }
        else
        {
            LangPack.LangType langType = LangPack.LangType.ENG;
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Korean:
                    langType = LangPack.LangType.KOR;
                    break;
                case SystemLanguage.English:
                    langType = LangPack.LangType.ENG;
                    break;
                case SystemLanguage.Japanese:
                    langType = LangPack.LangType.JPN;
                    break;
                case SystemLanguage.Spanish:
                    langType = LangPack.LangType.SPA;
                    break;
                case SystemLanguage.German:
                    langType = LangPack.LangType.GER;
                    break;
                case SystemLanguage.French:
                    langType = LangPack.LangType.FRE;
                    break;
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.Chinese:
                    break;
                case SystemLanguage.ChineseTraditional:
                    langType = LangPack.LangType.CHI_T;
                    break;
                default:
                    langType = LangPack.LangType.ENG;
                    break;
            }
            ChangeLangType(langType);
        }
	}
     
    /// <summary>
    /// Load table and select language.
    /// </summary>
    public static void LoadTable(string fileName) 
    {
        // Rebuilds the dictionary through LoadFile but leaves mLanguage as it was.
        if( !isLoadTable ) 
        {
            LoadFont();
        }
        if (mDictionary == null) { mDictionary = new Dictionary<string, string>(); }
        mDictionary.Clear();
        LoadFile(fileName); 
        _Header = null;          
        isLoadTable = true;             
    }
    #endregion

    #region InnerDatas
    /// <summary>
    /// Key to text in the current language only.
    /// </summary>
    static Dictionary<string, string> mDictionary = new Dictionary<string, string>();

    static string mLanguage = string.Empty;

    /// <summary>
    /// Header "Key\tKOR\tENG", row "BTN_OK\tA\tOK", language ENG (1): valueDatas[1] is "OK", so
    /// BTN_OK maps to "OK". Every non-"Key" column name must parse as a LangType.
    /// </summary>
    public static void Parse(string[] inputData)
    {
        // Short rows are skipped; extra trailing columns are ignored.
        if (inputData.Length < _Header.Length) { return; }
        string key = string.Empty;
        //! Set languages
        string[] valueDatas = new string[(int)LangType.OutOfIndex];
        for (int i = 0; i < _Header.Length; ++i)
        {
            switch (_Header[i])
            {
                case "Key":
                    key = inputData[i];
                    break;
                default:
                    LangType columnLangType = Util.Parse<LangType>(_Header[i]);
                    // A literal backslash-n in the table becomes a real line break.
                    valueDatas[(int)columnLangType] = inputData[i].Replace("\\n", "\n");
                    break;
            }
        }

        // A duplicate key keeps the first row's text.
        if (!mDictionary.ContainsKey(key))
        {
            mDictionary.Add(key, valueDatas[(int)langType]);                    
        }        
    }

    /// <summary>
    /// Verify that the key is not empty.
    /// </summary>
    public static bool VarifyKey(string keyValue)
    {      
        return (keyValue != null && keyValue != string.Empty);        
    }


    #endregion

    #region Dictionary
    /// <summary>
    /// Reading loads the table on first access; assigning non-null replaces the table and marks it
    /// loaded, while assigning null makes the next read reload.
    /// </summary>
    public static Dictionary<string, string> dictionary
    {
        get
        {
            if (!isLoadTable) { LoadTable(); }
            return mDictionary;
        }
        set
        {
            isLoadTable = (value != null);
            mDictionary = value;
        }
    }


    /// <summary>
    /// An unknown key comes back unchanged, so a missing translation shows its key; found text
    /// passes through Util.GetUTF16Encoding.
    /// </summary>
    public static string Get(string key)
    {
        if (!isLoadTable) { LoadTable(); }
        string val;
        if (mDictionary.TryGetValue(key, out val))
        {
            return Util.GetUTF16Encoding(val);
        }
        return key;
    }

    /// <summary>
    /// Does not load the table, so it returns false before any load.
    /// </summary>
    public static bool ContainsKey(string key)
    {
        return mDictionary.ContainsKey(key);
    }

    /// <summary>
    /// 언어별 폰트를 반환한다.
    /// </summary>
    public static Font GetFont()
    {
        // Null when no font is cached under mLanguage, which stays empty until a table load sets
        // it.
        Font font = null;
        if (mFonts.TryGetValue(mLanguage, out font))
        {
            return font;
        }
        return font;
    }
    #endregion

    public enum LangCode : int
    {
        ko = 0,
        en = 1,
        cht = 2,
        chs = 3,
        jp = 4,
        sp = 5,
        re = 6,
        ge = 7,
        OutOfIndex = 8,
    }

    /// <summary>
    /// Values 0 to 7 index per-language arrays; OutOfIndex is the count and loop bound. LangCode
    /// uses the same numbers.
    /// </summary>
    public enum LangType : int
    {
        KOR = 0,
        ENG = 1,
        CHI_T = 2,
        CHI_S = 3,
        JPN = 4,
        SPA = 5,
        FRE = 6,
        GER = 7,
        OutOfIndex = 8,
    }
}

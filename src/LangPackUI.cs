/*
 * Localizes one NGUI widget: looks up key in LangPack and writes the result into a UILabel's text
 * and font, an enclosing UIInput's placeholder, or a UISprite's sprite or atlas. OnChangeLang
 * drives each refresh and runs on Start, on re-enable after Start, and when called by name. With
 * isOnlyFontChange, only the font and optional uppercase are applied and the text is left as is.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class LangPackUI : MonoBehaviour
{   
    public string key;

    public bool isChangeAtlas;

    [SerializeField]
    public UISprite labelBackGround;

    /// <summary>
    /// 폰트만 변경하는 라벨
    /// </summary>
    public bool isOnlyFontChange = false;

    /// <summary>
    /// 대문자로 변경하는 라벨
    /// </summary>
    public bool isChangeUpper = false;

    public Font[] fonts;

    bool mStarted;

    /// <summary>
    /// Font order: this component's fonts entry for the current language, then the shared "Title"
    /// font for uppercase labels, then LangPack's font for the current language; the result may be
    /// null.
    /// </summary>
    public Font GetFont()
    {
        if (fonts != null
                && fonts.Length > (int)LangPack.langType
                && fonts[(int)LangPack.langType] != null)
        {
            return fonts[(int)LangPack.langType];
        }
        
        // Uses the "Title" entry of LangPack.fonts only when present; no entry of
        // that name is added in LoadFont.
        if (isChangeUpper && LangPack.fonts.ContainsKey("Title"))
            return LangPack.fonts["Title"];
            
        return LangPack.GetFont();
    }

    public string value
    {
        set
        {            
            if (!string.IsNullOrEmpty(value))
            {                
                UIWidget widget = GetComponent<UIWidget>();

                UILabel labelText = widget as UILabel;
                UISprite labelSprite = widget as UISprite;
                
                if (labelText != null)
                {
                    UIInput input = NGUITools.FindInParents<UIInput>(labelText.gameObject);
                    
                    Font font = GetFont();
                    // When the label belongs to a UIInput, the text goes to its placeholder
                    // instead, with no uppercase or font change.
                    if (input != null && input.label == labelText)
                    {
                        input.defaultText = value;
                    }
                    else
                    {
                        if (isChangeUpper)
                            labelText.text = value.ToUpper();
                        else
                            labelText.text = value;
    
                        if (font != null)
                        {
                            labelText.trueTypeFont = font;
                        }
                    }
                }
                else if (labelSprite != null)
                {
                    // For sprites, value names either a whole atlas to load or a sprite inside the
                    // current atlas; MakePixelPerfect then resizes the sprite to its source size.
                    if (isChangeAtlas)
                    {
                        labelSprite.atlas = ResourcesManager.LoadAtlas(value);
                    }
                    else
                    {
                        labelSprite.spriteName = value;
                    }

                    labelSprite.MakePixelPerfect();
                }
            }
        }
    }

    void OnEnable() { if (mStarted) OnChangeLang(); }

    // Use this for initialization
    void Start()
    {
        mStarted = true;
        OnChangeLang();
    }

    public void OnChangeLang()
    {
        if( !isOnlyFontChange )
        {

            // With no key set, the label's authored text becomes the key and is kept, so later
            // language changes look up the same key rather than the translated text.
            if( string.IsNullOrEmpty( key ) )
            {
                UILabel labelText = GetComponent<UILabel>();
                if( labelText != null )
                {
                    key = labelText.text;
                }
            }            
            if (!string.IsNullOrEmpty(key))
            {
                value = LangPack.Get(key);
            }

        }
        else
        {
            // not change string
            UILabel labelText = GetComponent<UILabel>();
            if( labelText != null )
            {
                // change only font
                Font font = GetFont();
                if( font != null )
                {
                    labelText.trueTypeFont = font;
                }
                if (isChangeUpper)
                    labelText.text = labelText.text.ToUpper();
            }
        }
    }
}

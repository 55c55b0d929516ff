/*
 * Applies a per-language Spine skin to the SkeletonAnimation on the same object, picking the
 * skinNames entry indexed by the current language and falling back to "default"; it reapplies on
 * Start, on re-enable after Start, and whenever OnChangeLang is called.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

[ExecuteInEditMode]
public class LangPackSpineUI : MonoBehaviour
{

    public string[] skinNames;
    bool mStarted;

    public string GetSkinName()
    {
        if (skinNames != null && skinNames.Length > (int)LangPack.langType && skinNames[(int)LangPack.langType] != null)
        {
            return skinNames[(int)LangPack.langType];
        }
        return "default";
    }

    public string value
    {
        set
        {
            if (!string.IsNullOrEmpty(value))
            {
                SkeletonAnimation skinnableObject = GetComponent<SkeletonAnimation>();
                if (skinnableObject != null && skinnableObject.skeleton != null)
                {
                    skinnableObject.skeleton.SetSkin(value);
                }
            }
        }
    }

    /// <summary>
    /// Skipped before Start, so the first apply happens once, in Start.
    /// </summary>
    void OnEnable() { if (mStarted) OnChangeLang(); }

    // Use this for initialization
    void Start()
    {
        mStarted = true;
        OnChangeLang();
    }

    public void OnChangeLang()
    {
        value = GetSkinName();        
    }
}

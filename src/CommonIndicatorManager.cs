using UnityEngine;

/// <summary>
/// Busy indicator over the screen while a request or an ad is pending. Show and Hide are
/// counted, so the indicator stays until the last Hide; HideCompulsion drops it at once.
/// </summary>
public class CommonIndicatorManager : MonoBehaviour
{
    static CommonIndicatorManager _instance;

    int m_showCount;
    CommonIndicatorPopup m_popup;

    public static CommonIndicatorManager instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("CommonIndicatorManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<CommonIndicatorManager>();
            }
            return _instance;
        }
    }

    public void Show()
    {
        m_showCount++;
        if (m_popup == null)
        {
            m_popup = PopupUI.ShowPopup(PopupType.CommonIndicatorPopup) as CommonIndicatorPopup;
        }
    }

    public void Hide()
    {
        if (m_showCount > 0)
        {
            m_showCount--;
        }

        if (m_showCount == 0 && m_popup)
        {
            m_popup.HideUI();
            m_popup = null;
        }
    }

    /// <summary>
    /// Hides after delay seconds, through the popup's own timer.
    /// </summary>
    public void Hide(float delay)
    {
        if (m_popup)
        {
            m_popup.Hide(delay);
        }
        else
        {
            Hide();
        }
    }

    public void HideCompulsion()
    {
        m_showCount = 0;
        if (m_popup)
        {
            m_popup.HideUI();
        }
        m_popup = null;
    }
}

/*
 * Counter control for a quantity between Min and Max. A press steps the count once, and if the
 * button is held for half a second, Update keeps stepping until the left mouse button is released.
 * Each step wraps at the ends, refreshes the label and reports the new count through OnChange. The
 * loop-sound hooks fire when repeating starts and again on release.
 */
using UnityEngine;

public class CountingButtonUI : MonoBehaviour {
    public UILabel m_label;

    public System.Action<int> OnChange;
    public System.Action OnPlayLoopSound;
    public System.Action OnStopLoopSound;

    [HideInInspector]
    public int Min = 1;
    [HideInInspector]
    public int Max = 999;
    [HideInInspector]
    public int Increment = 1;

    public ShopPopup m_shopPopup;

    private int m_count;
    public int Count
    { 
        get
        {
            return m_count;
        }
    }

    private float timer = 0f;
    private bool isUp = false;
    private bool isDown = false;

    /// <summary>
    /// Sets the count with no clamping to Min or Max and without raising OnChange.
    /// </summary>
    public void Set(int v)
    {
        m_count = v;
        update();
    }

    public void SetShopPopup(ShopPopup popup)
    {
        m_shopPopup = popup;
    }

    /// <summary>
    /// Any value given to Set before Start runs is replaced by Min here.
    /// </summary>
    private void Start()
    {
        Set(Min);
    }

	private void Update()
    {
        if (isUp || isDown)
        {
            timer += Time.deltaTime;
            // The timer resets after each step, so at 60 fps, with frames of about 0.0167 s, the
            // sum passes 0.03 every second frame and the count steps about 30 times a second.
            if(0.03f < timer)
            {
                timer = 0f;
                if (isUp)
                {
                    plus();
                }
                if (isDown)
                {
                    minus();
                }
            }
        }

        // Any left-button release ends a hold, wherever the pointer is.
        if (Input.GetMouseButtonUp(0))
        {
            onRelease();
        }
	}

    private void minus()
    {
        // Wraps to Max only when the count is already at Min, e.g. Min 1, count 2, Increment 1
        // goes to 1, and the next step goes to Max.
        if (Min >= m_count)
        { 
            m_count = Max;
        }
        else
        {
            m_count = Mathf.Max(Min, m_count - Increment);
        }
        update();
        if(null != OnChange)
        {
            OnChange(m_count);
        }
    }

    private void plus()
    {
        // Wraps to Min only when the count is already at Max, e.g. Max 999, count 998, Increment 1
        // goes to 999, and the next step goes to Min.
        if (Max <= m_count)
        {
            m_count = Min;
        }
        else
        {
            m_count = Mathf.Min(Max, m_count + Increment);
        }
        update();
        if (null != OnChange)
        {
            OnChange(m_count);
        }
    }

    private void update()
    {
        if (m_label)
        {
            m_label.text = string.Format("{0}", m_count);
        }
    }

    public void onRelease()
    {
        isDown = false;
        isUp = false;
        timer = 0;
        // Cancelling the pending delayed start keeps a short tap from turning into a repeat.
        CancelInvoke("onDown");
        CancelInvoke("onUp");

        if (null != OnStopLoopSound)
        {
            OnStopLoopSound();
        }
    }
    private void onUp()
    {
        isUp = true;

        if (null != OnPlayLoopSound)
        {
            OnPlayLoopSound();
        }
    }
    private void onDown()
    {
        isDown = true;

        if (null != OnPlayLoopSound)
        {
            OnPlayLoopSound();
        }
    }

    public void onPressMinus()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "click_plus");
        // The first step happens at once; repeating begins only if no release cancels this Invoke
        // within 0.5 s.
        Invoke("onDown", 0.5f);
        minus();
    }
    /// <summary>
    /// Both release handlers share onRelease, which clears both directions.
    /// </summary>
    public void onReleaseMinus()
    {
        onRelease();
    }

    public void onPressPlus()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "click_plus");
        Invoke("onUp", 0.5f);
        plus();
    }
    public void onReleasePlus()
    {
        onRelease();
    }
}

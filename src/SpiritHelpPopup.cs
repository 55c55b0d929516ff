/*
 * Pages through three help layers by sliding one layer horizontally, with dots marking the current
 * page. onClickNext advances up to page 2, and FinishedTweenPosition clears the move flag so the
 * next tap is accepted.
 */
using UnityEngine;

public class SpiritHelpPopup : PopupUI
{
    public UISprite[] m_dotSprits = null;
    public TweenPosition m_layerTweenPosition = null;
    public GameObject m_nextButtonObject = null;
    private const string DOT_ON_FILE_NAME = "soul_tutorial_circle_on";
    private const string DOT_OFF_FILE_NAME = "soul_tutorial_circle_off";
    private int m_page = 0;
    private const int LAYER_INTERVAL = 1500;
    void Start()
    {
        setPageDot(0);
    }

    private void setPage(int page)
    {
        if (m_nextButtonObject)
        {
            // The next button hides on the last page, index 2.
            m_nextButtonObject.SetActive( 2 > page );
        }
        if (m_layerTweenPosition)
        {
            Vector3 from = m_layerTweenPosition.cachedTransform.localPosition;
            m_layerTweenPosition.ResetToBeginning();
            m_layerTweenPosition.from = from;
            // Each page lies LAYER_INTERVAL further left, so page 2 targets x = -3000; the tween
            // starts from wherever the layer is now.
            from.x = -LAYER_INTERVAL * page;
            m_layerTweenPosition.to = from;
            m_layerTweenPosition.PlayForward();
        }
        setPageDot(page);
    }

    // 0~2
    private void setPageDot(int page)
    {
        for (int i = 0; i < m_dotSprits.Length; i++)
        {
            if (page == i)
            {
                m_dotSprits[i].spriteName = DOT_ON_FILE_NAME;
            }
            else
            {
                m_dotSprits[i].spriteName = DOT_OFF_FILE_NAME;
            }
        }
    }

    /// <summary>
    /// Set while a slide runs; taps are ignored until FinishedTweenPosition clears it.
    /// </summary>
    private bool isMove = false;
    public void FinishedTweenPosition()
    {
        isMove = false;
    }

    public void onClickNext()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        if (!isMove)
        {
            isMove = true;
            if ( 2 > m_page )
            {                
                m_page++;                
                setPage(m_page);
            }
        }
    }
}

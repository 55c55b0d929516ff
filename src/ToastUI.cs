/*
 * Shows a text message and fades it in with an alpha tween, or fades it out. isShow keeps a
 * repeated Show or Hide from replaying the tween.
 */
using UnityEngine;

public class ToastUI : UI_Singleton<ToastUI>
{
    public UILabel m_textLabel;
    public GameObject m_object;
    public TweenAlpha m_tweenAlpha;
    public bool isShow = false;

    public void Show(string str)
    {
        if(m_textLabel)
        {
            m_textLabel.text = str;
        }

        if(!isShow && m_tweenAlpha)
        {
            m_tweenAlpha.PlayForward();
        }

        isShow = true;
    }

    public void Hide()
    {
        if(isShow && m_tweenAlpha)
        {
            m_tweenAlpha.PlayReverse();
        }

        isShow = false;
    }
}

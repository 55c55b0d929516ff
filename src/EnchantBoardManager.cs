/*
 * Plays a congratulation banner as a Spine animation, showing texts one at a time. Show either
 * starts a text at once or queues it while another is showing or waiting. The animation's "start"
 * event reveals the text with a fade-in and "end" fades it out. Completion clears IsView and lets
 * _hide show the next queued text or deactivate the banner. Nothing is shown or queued in sleep
 * mode.
 */
using UnityEngine;
using SA.Common.Pattern;
using System.Collections;
using System.Collections.Generic;

public class EnchantBoardManager : UI_Singleton<EnchantBoardManager> 
{
    public UILabel m_textLabel;
    public TweenAlpha m_textTweenAlpha;

    public GameObject m_spineGameObject;
    public Spine.Unity.SkeletonAnimation m_spine;

    public bool  IsView;

    Queue<string> m_queue = new Queue<string>();

    public void Show(string text)
    {
        if (DDUser.IsSleepMode == false)
        {
            // Queuing also whenever the queue is non-empty keeps texts in arrival order, even
            // between animations.
            if (m_queue.Count > 0 || IsView)
            {
                m_queue.Enqueue(text);
            }
            else
            {
                _show(text);
            }
        }
    }

    void _hide()
    {
        if (0 < m_queue.Count)
        {
            _show(m_queue.Dequeue());
        }
        else
        {
            if (m_spineGameObject)
            {
                m_spineGameObject.SetActive(false);
            }
        }
    }

    void _show(string text)
    {
        IsView = true;

        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "congratulation", false);

        if (m_spineGameObject)
        {
            m_spineGameObject.SetActive(true);
        }

        if (m_textLabel)
        {
            // The text is cleared first and only set on the "start" event, so it appears in time
            // with the animation.
            m_textLabel.text = string.Empty;
        }

        if (m_spine)
        {
            m_spine.Initialize(true);

            m_spine.state.SetAnimation(0, "animation", false);

            m_spine.state.Event += (Spine.TrackEntry trackEntry, Spine.Event e) =>
            {
                Debug.Log(e.ToString());

                if (e.ToString().Equals("start"))
                {
                    if (m_textLabel)
                    {
                        m_textLabel.text = text;
                    }

                    if (m_textTweenAlpha)
                    {
                        m_textTweenAlpha.PlayForward();
                    }
                }
                else if (e.ToString().Equals("end"))
                {
                    if (m_textTweenAlpha)
                    {
                        m_textTweenAlpha.PlayReverse();
                    }
                }
            };

            m_spine.state.Complete += (Spine.TrackEntry trackEntry) =>
            {
                IsView = false;

                _hide();
            };
        }
    }
}

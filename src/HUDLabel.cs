/*
 * A speech-bubble or tag label that follows a target, sized to its text and returned to
 * FollowUIManager's pool when hidden. ShowObject sets it up and, when isAnimateShowAndHide is on,
 * starts _Animate, which ends by calling HideObject. Without animation the label stays until
 * HideObject is called.
 */
using UnityEngine;
using System.Collections;

public class HUDLabel : UIFollowTarget
{
    protected Transform m_cachedTransform;

    public UILabel label;
    public UISprite messageBox;
    public Vector2 minimumBoxSize = Vector2.one;

    protected bool m_isShow = false;
    protected System.Action m_eventTrigger = null;

    public float xMargin = 0f;

    public float yMargin = 0f;

    public AnimationCurve scaleCurve;

    public AnimationCurve alphaCurve;

    Coroutine m_animateCoroutine = null;

    public bool isAnimateShowAndHide = false;

    public Transform cachedTransform
    {
        get
        {
            if (m_cachedTransform == null) m_cachedTransform = transform;
            
            return m_cachedTransform;
        }
    }

    public virtual void ShowObject(Transform target, string message, float showTime = 0f, bool isWhiteBG = true, System.Action eventTrigger = null)
    {
        m_isShow = true;
        m_eventTrigger = eventTrigger;
        
        this.target = target;
        label.text = message;

        this.enabled = true;

        if (messageBox != null)
        {
            if (isWhiteBG)
            {
                messageBox.spriteName = "speech_bubble";
                label.cachedTransform.localPosition = new Vector3(0f, 7f, 0f);
                label.color = new Color(0f, 0f, 0f);

                // The bubble is the printed text size plus margins, never below minimumBoxSize.
                // With text 80 by 20, margins 10 and 8 and a minimum of 40 by 40, it becomes 90 by
                // 40.
                messageBox.width = Mathf.RoundToInt(Mathf.Max(label.printedSize.x + xMargin, minimumBoxSize.x));
                messageBox.height = Mathf.RoundToInt(Mathf.Max(label.printedSize.y + yMargin, minimumBoxSize.y));
            }
            else
            {
                messageBox.spriteName = "monster_tag";
                label.cachedTransform.localPosition = new Vector3(0f, 0f, 0f);
                label.color = new Color(1f, 1f, 1f);

                messageBox.width = Mathf.RoundToInt(Mathf.Max(label.printedSize.x + xMargin, minimumBoxSize.x));
                messageBox.height = Mathf.RoundToInt(Mathf.Max(label.printedSize.y + yMargin, minimumBoxSize.y));
            }
        }

        gameObject.SetActive(true);

        if(isAnimateShowAndHide)
        {
            // Both widgets start fully transparent, so nothing shows before the target is on
            // screen and the alpha curve takes over.
            Color m_defaultLabelColor = label.color;
            m_defaultLabelColor.a = 0f;
            label.color = m_defaultLabelColor;

            Color m_defaultColor = messageBox.color;
            m_defaultColor.a = 0f;
            messageBox.color = m_defaultColor;

            if (m_animateCoroutine != null)
            {
                StopCoroutine(m_animateCoroutine);
            }
            m_animateCoroutine = StartCoroutine(_Animate(showTime));
        }
    }

    public virtual void ActiveObject()
    {
        if(FollowUIManager.Instance)
        {
            FollowUIManager.Instance.ActiveObject(this);
        }
    }

    public virtual void DeactiveObject()
    {
        if (FollowUIManager.Instance)
        {
            FollowUIManager.Instance.DeactiveUnit(this);
        }
        else
        {
            // Without a manager there is no pool to return to, so the object is destroyed.
            GameObject.DestroyObject(gameObject);
        }
    }

    public virtual void HideObject()
    {
        // Guarded by m_isShow, so a second call does nothing and the label is not returned again.
        if (m_isShow)
        {
            if (m_animateCoroutine != null)
            {
                StopCoroutine(m_animateCoroutine);
                m_animateCoroutine = null;
            }

            gameObject.SetActive(false);

            m_isShow = false;

            DeactiveObject();
        }
    }

    IEnumerator _Animate(float showTime)
    {
        float effectTime = 1f;
        float effectTimer = 0f;
        Color color = label.color;
        Color messageBoxColor = messageBox.color;
        // Check target is in gameCamera's camera.
        Vector3 pos = gameCamera.WorldToViewportPoint(target.position);
        // Visible means inside the viewport on both axes and, for a perspective camera, in front
        // of it with positive z.
        bool isVisible = (gameCamera.orthographic || pos.z > 0f) && (pos.x > 0f && pos.x < 1f) && (pos.y > 0f && pos.y < 1f);
        // Waits frame by frame until the target is on screen; showTime does not start counting
        // before then.
        while (!isVisible)
        {
            pos = gameCamera.WorldToViewportPoint(target.position);
            isVisible = (gameCamera.orthographic || pos.z > 0f) && (pos.x > 0f && pos.x < 1f) && (pos.y > 0f && pos.y < 1f);
            yield return null;
        }

        bool isShow = false;
        while (effectTimer < effectTime)
        {
            effectTimer += Time.deltaTime;
            // The effect lasts one second: t runs from 0 to 1 and drives scale and alpha through
            // the two curves.
            float t = Mathf.Clamp01(effectTimer / effectTime);

            transform.localScale = Vector3.one * scaleCurve.Evaluate(t);

            color.a = alphaCurve.Evaluate(t);
            messageBoxColor.a = color.a;
            label.color = color;
            messageBox.color = messageBoxColor;

            if (showTime > 0f)
            {
                if(!isShow)
                {
                    // At the first frame where t reaches 0.5, the animation holds for showTime
                    // seconds and then finishes the second half. With showTime 0 it plays straight
                    // through.
                    if (t >= 0.5f)
                    {
                        isShow = true;

                        yield return new WaitForSeconds(showTime);
                    }
                }
            }

            yield return null;
        }

        m_animateCoroutine = null;
        HideObject();
    }
}

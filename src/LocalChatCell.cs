/*
 * One pooled chat line that fades in, hides itself after two seconds, and moves up as newer lines
 * arrive.
 */
using UnityEngine;

public class LocalChatCell : RHMonoBehaviour
{
	public enum Status
	{
		Cache,
		Show
	}

	public static int DEFAULT_HEIGHT = 20;

	private Status m_status;
	public Status status	{ get { return m_status; } }
	public UILabel m_label;
    
	public TweenAlpha m_tweenAlpha;

	public void Show(string s)
	{
		// Status Show marks the cell as in use until Hide sets it back to Cache for reuse.
		m_status = Status.Show;
        cacheTransform.localPosition = Vector3.zero;
		if(m_label)
		{
			m_label.text = s;
		}
		if(m_tweenAlpha)
		{
			m_tweenAlpha.PlayForward();
		}

        Invoke("Hide", 2f);
	}

	public void Hide()
	{
		if(m_tweenAlpha)
		{
			m_tweenAlpha.PlayReverse();
		}
		m_status = Status.Cache;
	}

    public void UpPosition()
    {
		var pos = cacheTransform.localPosition;
        // Each call lifts the line by DEFAULT_HEIGHT, which is 20 units.
        pos.y += DEFAULT_HEIGHT;
		cacheTransform.localPosition = pos;
    }
}

/*
 * Springs an NGUI scroll view so the top of its content lines up with the top of the clipped panel
 * region. It does this on request, and after a drag ends in a view that cannot move vertically.
 */
using UnityEngine;

public class ScrollContentsFitTopSort : MonoBehaviour {
    private UIScrollView m_scrollView;
	// Use this for initialization
	void Start () 
    {
        UIScrollView scroll_view = gameObject.GetComponent<UIScrollView>();
        m_scrollView = scroll_view;
        if (scroll_view)
        {
			scroll_view.onDragFinished = () =>
			{
				if (!scroll_view.shouldMoveVertically)
				{
					MoveTopPosition();
				}
			};
        }
	}

    public void MoveTopPosition(float interval=0)
    {
        if(!m_scrollView)
        {
            m_scrollView = gameObject.GetComponent<UIScrollView>();
        }
        if (m_scrollView)
        {
            m_scrollView.enabled = true;
            SpringPanel spring_panel = m_scrollView.GetComponent<SpringPanel>();
            // Any running spring is disabled before the view is restricted to its bounds and a new
            // spring begins.
            if (spring_panel != null) spring_panel.enabled = false;
            m_scrollView.RestrictWithinBounds(true);

            float bottom = m_scrollView.bounds.max.y;

            if (m_scrollView.panel.clipping == UIDrawCall.Clipping.SoftClip)
            {
                // With soft clipping, the softness is added to the content top so the edge fade
                // stays outside the content.
                bottom += m_scrollView.panel.clipSoftness.y;
            }

            var region = m_scrollView.panel.finalClipRegion;
            // Example: a clip height of 400 and a content top of 150 give a target y of 200 - 150
            // + interval = 50 + interval, reached by a spring of strength 8.
            SpringPanel.Begin(m_scrollView.gameObject, new Vector3(0, region.w / 2 - bottom + interval, 0f), 8f);
        }
    }
}

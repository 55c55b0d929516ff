/*
 * Lays out a list of AlignItem objects in a row, a column or both, anchored left, centre or right,
 * with a fixed gap between neighbours. Every SetAllign overload ends in the three-argument one.
 * That overload starts a coroutine which waits for the end of the frame, gathers the active items
 * and their summed sizes, and then writes each item's local x and/or y. The other coordinates of
 * each position are kept.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


// Collider는 size를 씀

public class AlignTools : RHMonoBehaviour {
	
	public enum Align
	{
		Left,
		Right,
		Center,
	}

	// 정렬 대상들.
	public List<AlignItem> AlignItems = new List<AlignItem>();

	// 기본 정렬 
	public Align defaultAlign;
	
	// 아이템 간격
	public float margin = 30;
	/// <summary>
	/// Horizontal and vertical are independent flags. When both are set, each item is placed on
	/// both axes in the same list order.
	/// </summary>
	public bool alignHorizontal = true;
	public bool alignVerticle = false;
	
	float m_leftPosition , m_rightPosition;


	public void OnEnable()
	{
		SetAllign(defaultAlign , margin);
	}

	public void SetAllign()
	{
		SetAllign(defaultAlign , margin);
	}

	public void SetAllign(Align type)
	{
		SetAllign(type , margin);
	}

    /// <summary>
    /// Waiting for the end of the frame lets sizes changed earlier in the same frame, such as a
    /// label's printed size, be read before positions are written. Inactive items are skipped and
    /// take no space. With no active items, nothing moves.
    /// </summary>
    IEnumerator LateSetAlign(Align type, float interval , bool isUniform = false)
    {
        yield return new WaitForEndOfFrame();
		
		int alignTotalCount = 0;
		float totalWidth = 0;
		float totalHeight = 0 ;
		m_interval = interval;
		
		// The active list is rebuilt on every pass, so items switched on or off between calls are
		// picked up.
		m_activeAlignItems.Clear();
		
		for (int count = 0; count < AlignItems.Count; ++count)
		{
			if(AlignItems[count].IsActive == true)
			{
				m_activeAlignItems.Add(AlignItems[count]);
				
				totalWidth += AlignItems[count].Width;
				totalHeight += AlignItems[count].Height;
				
			}
			
			AlignItems[count].alignTools = this;
		}
		alignTotalCount = m_activeAlignItems.Count;


        if (alignTotalCount != 0)
        {
            switch (type)
            {
                case Align.Left:
					if(alignHorizontal)
					{
						// Left puts the first item's left edge at zero. Widths 40 and 60 with
						// interval 10 give centres 20 and 20 + (40 + 60) / 2 + 10 = 80, so the
						// items span 0 to 40 and 50 to 110.
						float x = m_activeAlignItems[0].Width / 2;
						m_activeAlignItems[0].cachedTransform.localPosition = new Vector3(x, m_activeAlignItems[0].cachedTransform.localPosition.y, m_activeAlignItems[0].cachedTransform.localPosition.z);
						
						for (int i = 1; i < alignTotalCount; i++)
						{
							x += (m_activeAlignItems[i - 1].Width + m_activeAlignItems[i].Width) / 2 + interval;
							m_activeAlignItems[i].cachedTransform.localPosition = new Vector3(x, m_activeAlignItems[i].cachedTransform.localPosition.y, m_activeAlignItems[i].cachedTransform.localPosition.z);
						}
					}
					if(alignVerticle)
					{
						// On the vertical axis, the first item's lower edge sits at zero and later
						// items stack at increasing y.
						float y = m_activeAlignItems[0].Height / 2;
						m_activeAlignItems[0].cachedTransform.localPosition = new Vector3(m_activeAlignItems[0].cachedTransform.localPosition.x, y, m_activeAlignItems[0].cachedTransform.localPosition.z);
						
						for (int i = 1; i < alignTotalCount; i++)
						{
							y += (m_activeAlignItems[i - 1].Height + m_activeAlignItems[i].Height) / 2 + interval;
							m_activeAlignItems[i].cachedTransform.localPosition = new Vector3(m_activeAlignItems[i].cachedTransform.localPosition.x, y, m_activeAlignItems[i].cachedTransform.localPosition.z);
						}
					}
                    break;

                case Align.Center:
				{
					if(alignHorizontal)
					{
						// The layout starts at minus half the total span so the row is centred on
						// zero. Widths 40 and 60 with interval 10 span 110, so the first centre is
						// -55 + 20 = -35 and the second is -35 + 50 + 10 = 25.
						float x = -((totalWidth + interval * Mathf.Max(0,alignTotalCount - 1)) / 2);
						x += m_activeAlignItems[0].Width / 2;
						m_activeAlignItems[0].cachedTransform.localPosition = new Vector3(x,m_activeAlignItems[0].cachedTransform.localPosition.y,m_activeAlignItems[0].cachedTransform.localPosition.z);
						
						for( int i = 1; i < alignTotalCount; i++)
						{
							x += (m_activeAlignItems[i-1].Width + m_activeAlignItems[i].Width)/2 + interval;
							m_activeAlignItems[i].cachedTransform.localPosition = new Vector3(x,m_activeAlignItems[i].cachedTransform.localPosition.y,m_activeAlignItems[i].cachedTransform.localPosition.z);
						}
					}
					if(alignVerticle)
					{
						float y = -((totalHeight + interval * Mathf.Max(0,alignTotalCount - 1)) / 2);
						y += m_activeAlignItems[0].Height / 2;
						m_activeAlignItems[0].cachedTransform.localPosition = new Vector3(m_activeAlignItems[0].cachedTransform.localPosition.x,y,m_activeAlignItems[0].cachedTransform.localPosition.z);
						
						for( int i = 1; i < alignTotalCount; i++)
						{
							y += (m_activeAlignItems[i-1].Height + m_activeAlignItems[i].Height)/2 + interval;
							m_activeAlignItems[i].cachedTransform.localPosition = new Vector3(m_activeAlignItems[i].cachedTransform.localPosition.x,y,m_activeAlignItems[i].cachedTransform.localPosition.z);
						}
					}
					
                } break;

                case Align.Right:
                    if (alignHorizontal)
                    {
                        // Right walks the list backwards so the last item's right edge sits at
                        // zero. Widths 40 and 60 with interval 10 put the last centre at -30 and
                        // the first at -30 - 50 - 10 = -90.
                        float x = -(m_activeAlignItems[m_activeAlignItems.Count - 1].Width / 2);
                        m_activeAlignItems[m_activeAlignItems.Count - 1].transform.localPosition = new Vector3(x, m_activeAlignItems[m_activeAlignItems.Count - 1].cachedTransform.localPosition.y, m_activeAlignItems[m_activeAlignItems.Count - 1].cachedTransform.localPosition.z);

                        for (int i = (m_activeAlignItems.Count - 2); i > -1; i--)
                        {
                            x -= (m_activeAlignItems[i + 1].Width + m_activeAlignItems[i].Width) / 2 + interval;
                            m_activeAlignItems[i].cachedTransform.localPosition = new Vector3(x, m_activeAlignItems[i].cachedTransform.localPosition.y, m_activeAlignItems[i].cachedTransform.localPosition.z);
                        }
                    }
					if(alignVerticle)
					{

						// On the vertical axis, the last item's upper edge sits at zero and
						// earlier items stack at decreasing y.
						float y = -(m_activeAlignItems[m_activeAlignItems.Count - 1].Height/ 2);
						m_activeAlignItems[m_activeAlignItems.Count - 1].cachedTransform.localPosition = new Vector3(m_activeAlignItems[m_activeAlignItems.Count - 1].cachedTransform.localPosition.x, y, m_activeAlignItems[m_activeAlignItems.Count - 1].cachedTransform.localPosition.z);

						for (int i = (m_activeAlignItems.Count - 2); i > -1; i--)
						{
							y -= (m_activeAlignItems[i + 1].Height + m_activeAlignItems[i].Height) / 2 + interval;
							m_activeAlignItems[i].cachedTransform.localPosition = new Vector3(m_activeAlignItems[i].cachedTransform.localPosition.x, y, m_activeAlignItems[i].cachedTransform.localPosition.z);
						}
					}
                    break;
            }


        }
    }

	public void SetAllign(Align type , float interval , bool isUniform = false)
	{
		// Coroutines cannot start on an inactive GameObject, so the call is dropped while the
		// object is inactive. OnEnable then aligns with the default settings once the object
		// becomes active.
		if(gameObject.activeInHierarchy == true)
        	StartCoroutine(LateSetAlign(type , interval , isUniform));
    }

	float m_interval;
	bool m_inited;

	List<AlignItem> m_activeAlignItems = new List<AlignItem>();
}

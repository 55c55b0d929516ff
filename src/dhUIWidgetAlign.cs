/*
 * Lays out count copies of a template widget in a UIGrid. The template itself is the first copy,
 * and clones are created or destroyed to match. The grid is then repositioned, and its total size
 * is computed and passed to an optional AlignItem. Nothing happens unless both grid and template
 * are set.
 */
using UnityEngine;
using System.Collections.Generic;

public class dhUIWidgetAlign : MonoBehaviour {
	public UIGrid m_grid;
	public UIWidget m_item;
    public AlignItem m_alignItem;
	public Vector2 m_size = Vector2.zero;
	
	private List<UIWidget> m_objects = new List<UIWidget>();
	
	/// <summary>
	/// Number of entries including the template, so 1 means no clones exist.
	/// </summary>
	private int m_count = 1;
	public void Show(int count) {
		if(null == m_grid || null == m_item) {
			return;
		}
		
		if(m_count != 1 && m_count > count) {
			// Removes clones from the front of the list: going from 5 to 2 deletes indexes 2, 1
			// and 0, leaving one clone beside the template. A count of 0 removes every clone.
			for(int i=m_count-Mathf.Max(count,1)-1;i>=0;i--) {
				GameObject.DestroyImmediate(m_objects[i].gameObject);
				m_objects.RemoveAt(i);
			}
			m_count = count;
		}
		
		if(1 < count) {
            // The existing entries are kept and only the
            // missing ones are cloned.
            int j = Mathf.Max(m_count, 1);
            for (int i = j; i < count; i++) {
				UIWidget inst = GameObject.Instantiate(m_item) as UIWidget;
				if(inst){
					inst.transform.parent = m_grid.transform;
					inst.transform.localScale = m_item.transform.localScale;
					m_objects.Add(inst);
				}
			}
		}

		m_grid.Reposition();
		
		m_count = count;
		
		// A count of 0 hides the template, so nothing is shown.
		m_item.gameObject.SetActive(0 != count);
		
		// The size covers count cells along the arrangement axis and one cell across it; for
		// example, Horizontal with cellWidth 100 and count 3 gives width 300.
		switch(m_grid.arrangement) {
		case UIGrid.Arrangement.Horizontal:
			m_size.x = m_grid.cellWidth * count;
			m_size.y = m_grid.cellHeight;
			break;
		case UIGrid.Arrangement.Vertical:
			m_size.x = m_grid.cellWidth;
			m_size.y = m_grid.cellHeight * count;
			break;
		}

        if (m_alignItem) {
            m_alignItem.FixedSize = m_size;
        }
		
	}
}

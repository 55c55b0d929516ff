/*
 * On Start, builds one ColosseumTierInfoCell per TierTable entry by cloning m_cellItem under
 * m_grid, then repositions the grid once all cells are in.
 */
using UnityEngine;

public class ColosseumTierInfoPopup : PopupUI
{
	public GameObject m_cellItem;
	public UIGrid m_grid;

	// Use this for initialization
	void Start ()
    {
		if(m_cellItem)
        {
            for(int i = 0; i < TierTable.Datas.Count; i++)
            {
                GameObject copy = GameObject.Instantiate(m_cellItem);
                if(copy)
                {
                    // Each clone is parented to the grid with unit scale before it is filled, so
                    // the grid lays out every tier in table order.
                    copy.transform.parent = m_grid.transform;
                    copy.transform.localScale = Vector3.one;

                    ColosseumTierInfoCell cell = copy.GetComponent<ColosseumTierInfoCell>();
                    if(cell)
                    {
                        cell.Show(TierTable.Datas[i]);
                    }
                }
            }

            if(m_grid)
            {
                m_grid.Reposition();
            }
        }
	}
}

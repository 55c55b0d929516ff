/*
 * Pages through a unit list two at a time, sliding a spare cell in from either side, and reports
 * the unit the player selects. m_pivot indexes the unit in the left cell; Left and Right slide all
 * cells, then rotate the three cell references, and stay locked until the spare cell's animation
 * calls finishedMove.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwitchScrollView : MonoBehaviour
{
	/// <summary>
	/// Horizontal distance between neighbouring cells, used to place the spare cell just outside
	/// the visible pair.
	/// </summary>
	public static int INTERVAL_WIDTH = 179;
	
    public DragonCombineCellTypeB[] m_cells;
    public DragonCombineCellTypeB m_tempCell;

    public dhUIButton m_leftButton;
    public dhUIButton m_rightButton;

    public GameObject m_contentObject;
    public GameObject m_emptyObject;
	
    private int m_pivot;
    private int m_depth;

    private Unit m_mainUnit;
    private List<Unit> m_data;
    private Unit m_selectUnit;
    public Unit SelectUnit { get { return m_selectUnit; } }

    public bool Enabled = true;
		
    /// <summary>
    /// All three cells get the click handler because Left and Right swap which object plays which
    /// role.
    /// </summary>
    void Start()
    {
        for (int i = 0; i < m_cells.Length; ++i)
        {
            m_cells[i].OnClickAction = this.SelectCell;
        }

        if (m_tempCell)
        {
            m_tempCell.OnClickAction = this.SelectCell;
        }
    }

    public void SetDepth(int depth) { m_depth = depth; }

    public void Set(List<Unit> list, Unit mainUnit)
    {
        m_data = list;
        if (m_data != null)
        {
            // Clamps the pivot so two units still fit, e.g. pivot 4 with 5 units becomes 3,
            // showing units 3 and 4.
            m_pivot = Mathf.Min(m_pivot, Mathf.Max(0, m_data.Count - 2));
        }
        m_mainUnit = mainUnit;
        m_selectUnit = null;

        this.Refresh();
    }

    public void Refresh()
    {
        List<Unit> m_displayData = new List<Unit>();
        if (m_data != null)
        {
            for (int i = m_pivot; i < m_data.Count; ++i)
            {
                m_displayData.Add(m_data[i]);
                if (i >= m_pivot + 1) break;
            }

            for (int i = 0; i < m_displayData.Count; ++i)
            {
                m_cells[i].Set(m_displayData[i], m_mainUnit, m_depth);

                if (m_selectUnit == m_displayData[i])
                {
                    m_cells[i].Select();
                }
                else
                {
                    m_cells[i].Unselect();
                }
            }
        }

        // The second cell is hidden when only one unit is shown, and the empty object appears when
        // none are.
        if (null != m_cells[1])
        {
            m_cells[1].cacheGameObject.SetActive(1 < m_displayData.Count);
        }
        if (m_emptyObject)
        {
            m_emptyObject.SetActive(0 >= m_displayData.Count);
        }

        if (m_contentObject)
        {
            m_contentObject.SetActive(0 < m_displayData.Count);
        }

        updateButtons();
    }

    /// <summary>
    /// Left is enabled while an earlier unit exists; right while the pivot is below Count - 2, e.g.
    /// 5 units allow right up to pivot 2.
    /// </summary>
    public void updateButtons()
    {
        if (m_leftButton)
        {
            m_leftButton.Enabled = 1 < m_data.Count && 0 < m_pivot;
        }
        if (m_rightButton)
        {
            m_rightButton.Enabled = 1 < m_data.Count && (m_data.Count - 2) > m_pivot;
        }
    }

	private void SelectCell(DragonCombineCellTypeB cell)
	{
        if (!Enabled) return;
        Debug.Log("Select Cell");

		if (cell) {
            // Ignores cells with no unit, units with a higher enchant than the main unit, and
            // units for which isAllDispositionDragon returns true.
            if (!cell.Unit || (cell.Unit && m_mainUnit.enchant < cell.Unit.enchant) || DDUser.Instance.isAllDispositionDragon(cell.Unit)) 
            {
                return;
            }
            m_selectUnit = cell.Unit;
        }

		if (m_tempCell == cell){
			if(cell)cell.Select();
		}
		else{
			if (m_tempCell)
				m_tempCell.Unselect();
		}

		for (int i = 0; i < m_cells.Length; ++i)
		{
			if (m_cells[i] == cell)
			{
				m_cells[i].Select();
			}
			else
			{
				m_cells[i].Unselect();
			}
		}
        if (null != OnSelectUnit)
        {
            OnSelectUnit(cell.Unit);
        }
    }

    public System.Action<Unit> OnSelectUnit;

	private bool validMove = true;
	public void Left()
	{
		if (!validMove) return;
		validMove = false;

		// The unit just left of the visible pair; the spare cell is placed one interval left of
		// cell 0 and slides in along with them.
		int idx = m_pivot - 1;
		
		if (m_tempCell)
		{
			m_tempCell.cacheTransform.localPosition = m_cells[0].cacheTransform.localPosition
				+  new Vector3(-INTERVAL_WIDTH, 0);
			
			m_tempCell.Set(m_data[idx], m_mainUnit, m_depth);
			m_tempCell.Right(finishedMove);
			if (m_selectUnit && m_data[idx].Key == m_selectUnit.Key)
			{
				m_tempCell.Select();
			}
			else
			{
				m_tempCell.Unselect();
			}
		}
		
		for(int i = 0; i < m_cells.Length; ++i)
		{
			m_cells[i].Right(null);
		}
		
		m_pivot--;
		updateButtons();
		
		// Rotates roles: the spare cell becomes cell 0, old cell 0 becomes cell 1, and the cell
		// that slid out becomes the spare.
		DragonCombineCellTypeB cell = m_cells[1];
		m_cells[1] = m_cells[0];
		m_cells[0] = m_tempCell;
		m_tempCell = cell;
		cell = null;
	}
	
	public void Right()
	{
		if (!validMove) return;
		validMove = false;

		// The unit just right of cell 1, whose index is pivot + 1.
		int idx = m_pivot + 2;
		
		if (m_tempCell)
		{
			m_tempCell.cacheTransform.localPosition = m_cells[1].cacheTransform.localPosition
				+  new Vector3(INTERVAL_WIDTH, 0);
			
			m_tempCell.Set(m_data[idx], m_mainUnit, m_depth);
			m_tempCell.Left(finishedMove);
			if (m_selectUnit && m_data[idx].Key == m_selectUnit.Key)
			{
				m_tempCell.Select();
			}
			else
			{
				m_tempCell.Unselect();
			}
		}
		
		for(int i = 0; i < m_cells.Length; ++i)
		{
			m_cells[i].Left(null);
		}
		
		m_pivot++;
		updateButtons();
		
		DragonCombineCellTypeB cell = m_cells[0];
		m_cells[0] = m_cells[1];
		m_cells[1] = m_tempCell;
		m_tempCell = cell;
		cell = null;
	}
	
	/// <summary>
	/// Only the spare cell's move passes this callback, so it alone unlocks the next move.
	/// </summary>
	private void finishedMove() { validMove = true; }
	
	public void onClickLeft() { 
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(),false);
		if(!Enabled)return;
		Left(); 
	}
	public void onClickRight() { 
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(),false);
		if(!Enabled)return;
		Right(); 
	}
}

/*
 * Pages a data list through the two visible cells that Left and Right rotate, plus one spare cell.
 * A move places the spare beside the pair, slides all three one slot and fills the spare through
 * OnShow. It then rotates the references so m_cells again holds the visible pair. m_pivot tracks
 * the data index in slot 0, and a new move is blocked until the spare's slide reports finished.
 */
using UnityEngine;

public class GenericSwitchScrollView : MonoBehaviour {
    public GenericSwitchScrollCell[] m_cells;
    public GenericSwitchScrollCell m_tempCell;

    public dhUIButton m_leftButton;
    public dhUIButton m_rightButton;

    public GameObject m_contentObject;
    public GameObject m_emptyObject;

    public System.Action<int> OnSelect;
    public System.Action<GenericSwitchScrollCell, int> OnShow;

    public bool Enabled = true;

    /// <summary>
    /// Data index shown in slot 0; the visible items are m_pivot and m_pivot + 1.
    /// </summary>
    private int m_pivot = 0;
    private int m_depth;
    private int m_dataCount;

    /// <summary>
    /// Cleared when a move starts and set again by finishedMove, so moves requested during a slide
    /// are ignored.
    /// </summary>
    private bool validMove = true;

    public static int INTERVAL_WIDTH = 179;

    private void Start()
    {
        for (int i = 0; i < m_cells.Length; ++i)
        {
            m_cells[i].OnClickAction = SelectCell;
        }
        if(m_tempCell)
        {
                m_tempCell.OnClickAction = SelectCell;
        }
    }

    public void SetDepth(int depth)
    {
        m_depth = depth;
    }

    public void Set(int dataCount)
    {
    
        m_dataCount = dataCount;
        m_pivot = 0;

        for (int i = 0; i < m_cells.Length; ++i)
        {
            // Cells past dataCount are hidden, but OnShow is still called for them with their
            // index.
            m_cells[i].cacheGameObject.SetActive(i < dataCount);
            if (null != OnShow)
            {
                OnShow(m_cells[i], i);
            }
        }

        Refresh();
    }

    public void Refresh()
    {        
		updateButtons();
    }
        
    public void updateButtons()
    {
		if (m_leftButton)
		{
			m_leftButton.Enabled = 0 < m_pivot;
		}
		if (m_rightButton)
		{
			// Example: with 5 items at pivot 2, 3 > 2 keeps Right on; at pivot 3, showing items 3
			// and 4, it turns off.
			m_rightButton.Enabled = 1 < m_dataCount && m_dataCount - 2 > m_pivot;
		}
    }

    private void SelectCell(GenericSwitchScrollCell cell)
    {
        if (!Enabled)
        {
            return;
        }
        for (int i = 0; i < m_cells.Length; ++i)
        {
            if(cell == m_cells[i])
            {
                m_cells[i].Select();
                if(null != OnSelect)
                {
                    // Reports the data index rather than the slot, so slot 1 at pivot 3 gives 4.
                    OnSelect(m_pivot + i);
                }
            }
            else
            {
                m_cells[i].Unselect();
            }
        }
    }

    public void Left()
    {
        if(!validMove || !m_tempCell)
        {
            return;
        }
        validMove = false;

        int index = m_pivot - 1;
        if(m_tempCell)
        {
            // The spare starts one SwitchScrollView.INTERVAL_WIDTH to the left of slot 0 and
            // slides into slot 0's place.
            m_tempCell.cacheTransform.localPosition = m_cells[0].cacheTransform.localPosition+new Vector3(-SwitchScrollView.INTERVAL_WIDTH,0);
            // Only the spare's slide carries finishedMove, so its end alone unlocks the next move.
            m_tempCell.Right(finishedMove);
            if (null != OnShow)
            {
                OnShow(m_tempCell, index);
            }
        }

        for (int i = 0; i < m_cells.Length; ++i)
        {
            m_cells[i].Right(); 
        }

        m_pivot--;
        updateButtons();
        // Old slot 0 becomes slot 1, the spare becomes slot 0, and the old slot 1, now off screen,
        // becomes the new spare.
        var temp = m_cells[1];
        m_cells[1] = m_cells[0];
        m_cells[0] = m_tempCell;
        m_tempCell = temp;
        temp = null;
    }
    public void Right()
    {
        if(!validMove || !m_tempCell)
        {
            return;
        }
        validMove = false;

        // The incoming cell shows the item just after the visible pair.
        int index = m_pivot + 2;
        if(m_tempCell)
        {
            m_tempCell.cacheTransform.localPosition = m_cells[1].cacheTransform.localPosition + new Vector3(SwitchScrollView.INTERVAL_WIDTH, 0);
            m_tempCell.Left(finishedMove);
            if (null != OnShow)
            {
                OnShow(m_tempCell, index);
            }
        }

        for (int i = 0; i < m_cells.Length; ++i)
        {
            m_cells[i].Left(); 
        }

        m_pivot++;
        updateButtons();
        // Old slot 1 becomes slot 0, the spare becomes slot 1, and the old slot 0 becomes the new
        // spare.
        var temp = m_cells[0];
        m_cells[0] = m_cells[1];
        m_cells[1] = m_tempCell;
        m_tempCell = temp;
        temp = null;
    }

    private void finishedMove()
    {
        validMove = true;
    }

    public  void onClickLeft()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());

        // The click sound plays even when input is disabled.
        if (!Enabled)
        {
            return;
        }
        Left();   
    }
    public void onClickRight()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());

        if (!Enabled)
        {
            return;
        }
        Right();
    }
}

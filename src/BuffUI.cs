/*
 * Displays a unit's buffs as a grid with one BuffCell per BuffType. CreateCacheCells must run
 * before Init, because updates only act on cells that already exist. Init applies the pool's
 * current buffs and team buffs, subscribes to its change and refresh events, and passes the pool
 * to the detail panel. Each change updates a cell, re-lays out the grid, moves the follow
 * transform below the rows, and refreshes the detail panel.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 이 유닛에 적용되고 있는 버프들의 표시(UI).
/// 따로 버프를 업데이트 해주는 코드는 없고 오브젝트에 버프추가 명령을 하면 
/// 버퍼객체에서 이벤트가 떨어지고 갱신
/// </summary>
public class BuffUI : MonoBehaviour
{
	#region var
	public GameObject m_cellItem;
	public Transform m_parent;
	public UIGrid m_grid;
	public BuffDetailUI m_buffDetailUI;
	public Transform m_followUITrans;

	private BuffPool m_buffPool;
	#endregion

	#region private var
	/// <summary>
	/// Float so the row count in Reposition is not truncated by integer division.
	/// </summary>
	private const float DEFAULT_COLUMN_LIMIT = 5.0f;
	private Dictionary<BuffType, BuffCell> m_cells = new Dictionary<BuffType, BuffCell>();
	public static int BUFF_CELL_HEIGHT = 35;
	#endregion

	#region property
	public Dictionary<BuffType, BuffCell> Cells { get { return m_cells; } }
	#endregion

	#region public
	/// <summary>
	/// 초기화
	/// </summary>
	public void Init(BuffPool buffPool)
	{
		m_buffPool = buffPool;
		if (null != buffPool)
		{
			foreach(KeyValuePair<BuffType,Buff> kvp in buffPool.Buffs)
			{
				update(kvp.Value);
			}

			foreach (KeyValuePair<BuffType, Buff> kvp in buffPool.TeamBuffs)
			{
				update(kvp.Value);
			}

			Reposition();

			buffPool.ChangeBuff += onChangeBuff;
			buffPool.RefreshCallback += BuffPool_RefreshCallback;
		}

		if (m_buffDetailUI) {
			m_buffDetailUI.SetBuffPool (buffPool, this);
		}
	}

	private void BuffPool_RefreshCallback()
	{
		if (null != m_buffPool)
		{
			foreach (KeyValuePair<BuffType, Buff> kvp in m_buffPool.Buffs)
			{
				update(kvp.Value);
			}

			// Zeroes every team slot from TeamHP up to Max before team buffs are reapplied, so a
			// team buff no longer in TeamBuffs stops showing a value; the indexer throws if
			// CreateCacheCells skipped any of these types.
			for (BuffType i = BuffType.TeamHP; i < BuffType.Max; ++i)
			{
				Cells[i].Set(0f);
			}

			foreach (KeyValuePair<BuffType, Buff> kvp in m_buffPool.TeamBuffs)
			{
				update(kvp.Value);
			}

			Reposition();
		}
	}

	private void onChangeBuff(Buff buff)
	{
		update(buff);
		Reposition();

		if (m_buffDetailUI) {
			m_buffDetailUI.Refresh();
		}
	}

	/// <summary>
	/// 셀 프리 생성.
	/// </summary>
	public void CreateCacheCells()
	{
		// Creates one cell for each type from HP up to, but not including, Max; types whose cell
		// could not be created get no dictionary entry.
		for (BuffType i = BuffType.HP; i < BuffType.Max; ++i)
		{
			BuffCell cell = CreateCacheBuffCell();
			if (cell)
			{
				cell.SetBuffUI(this, i);
				m_cells.Add(i, cell);
			}
		}
	}

	private BuffCell CreateCacheBuffCell()
	{
		// All three references are required; otherwise no cell is made.
		if (m_grid && m_parent && m_cellItem)
		{
			GameObject obj = GameObject.Instantiate(m_cellItem);
			if (obj)
			{
				obj.transform.parent = m_parent;
				obj.transform.localScale = Vector3.one;
				BuffCell cell = obj.GetComponent<BuffCell>();
				if (cell)
				{
					return cell;
				}
			}
		}

		return null;
	}
	/// <summary>
	/// 인자 정보로 UI 갱신
	/// </summary>
	public void update(Buff buff)
	{
		float value = buff.value;
		// A known type has its value replaced through Set; an unknown type goes to Add, which only
		// touches types already in Cells.
		if (Cells.ContainsKey(buff.buffType))
		{
			Cells[buff.buffType].Set(value);
		}
		else {
			Add(buff.buffType, (int)value);
		}
	}

	/// <summary>
	/// 셀을 추가
	/// </summary>
	public BuffCell Add(BuffType buffType, float v)
	{
		if( Cells.ContainsKey ( buffType ) ) {
			Cells[buffType].Add(v);
		}
		
		Reposition();

		return null;
	}

	public void Reposition()
	{
		if (m_grid) {
			m_grid.Reposition ();
		}

		if (m_followUITrans) {
			Vector3 localPos = m_followUITrans.localPosition;
			// Places the follow transform one row height down per started row of five: 6 visible
			// buffs give ceil(6/5.0) = 2, so y = -70; none give y = 0.
			localPos.y = -(BUFF_CELL_HEIGHT * Mathf.CeilToInt (GetValidBuffList ().Count / DEFAULT_COLUMN_LIMIT));
			m_followUITrans.localPosition = localPos;
		}
	}

	/// <summary>
	/// 셀을 제거
	/// </summary>
	public void Remove(BuffCell cell)
	{
		cell.Hide();
		Reposition();
	}

	/// <summary>
	/// Builds a new list on each call, holding only cells in Show status, in dictionary order.
	/// </summary>
	public List<BuffCell> GetValidBuffList()
	{
		List<BuffCell> cells = new List<BuffCell>();
		foreach (var kvp in Cells)
		{
			if( BuffCell.Status.Show == kvp.Value.status)
			{
				cells.Add(kvp.Value);
			}
		}

		return cells;
	}

	/// <summary>
	/// 버프정보창을 초기화
	/// </summary>
	public void Clear()
	{
		// Closes the detail panel first, then hides every non-null cell; the cells stay in Cells
		// for reuse.
		HideDetailUI();

		foreach (var pair in Cells)
		{
			if (pair.Value)
			{
				pair.Value.Hide();
			}
		}
	}
	#endregion

	#region detail_ui_control
	public void ShowDetailUI()
	{
		if (m_buffDetailUI) {
			m_buffDetailUI.Show ();
		}
	}
	public void HideDetailUI()
	{
		if (m_buffDetailUI) {
			m_buffDetailUI.Hide ();
		}
	}

	public void ToggleDetailUI()
	{
		if (m_buffDetailUI) {
			m_buffDetailUI.Toggle ();
		}
	}
	#endregion
}

/*
 * Shows a scrollable detail panel that lists positive buff values, one pooled BuffDetailCell per
 * entry. SetBuffPool must supply the pool and owning BuffUI before Show can fill anything; without
 * a pool, Show only hides the layer and scrolls to the top. Show first hides the cells currently
 * showing, then lists team buffs looked up through TeamBuffTable, then the BuffUI cells outside
 * the spirit range. It repositions the grid and lowers the panel by the number of rows. Refresh
 * redraws only while the panel is open, so BuffUI can call it on every buff change.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffDetailUI : MonoBehaviour
{
	#region enum
	public enum Status
	{
		Show,
		Hide,
	}
	#endregion

	#region var
	private Transform m_cacheTransform;
	private GameObject m_cacheGameObject;

	public GameObject m_layer;
	public ScrollViewGrid m_scrollViewGrid;
	public UIScrollView m_scrollView;

	public Vector3 m_defaultPosition = Vector3.zero;
	#endregion

	#region private var
	private BuffPool m_buffPool;
	private BuffUI m_buffUI;

	private Status m_status = Status.Hide;
	private List<BuffDetailCell> m_cells = new List<BuffDetailCell>();
	/// <summary>
	/// Drop per extra row of five visible buffs, matching BuffUI.BUFF_CELL_HEIGHT.
	/// </summary>
	private const int DEFAULT_CELL_HEIGHT = 35;
	#endregion

	#region get set
	/// <summary>
	/// Caches the transform on first read; Unity's null check fetches it again if the cached object
	/// was destroyed.
	/// </summary>
	public Transform cacheTransform
	{
		get
		{
			if (!m_cacheTransform)
			{
				m_cacheTransform = transform;
			};
			return m_cacheTransform;
		}
		protected set
		{
			m_cacheTransform = value;
		}
	}

	public GameObject cacheGameObject
	{
		get
		{
			if (!m_cacheGameObject)
			{
				m_cacheGameObject = gameObject;
			};
			return m_cacheGameObject;
		}
		protected set
		{
			m_cacheGameObject = value;
		}
	}
	#endregion

	#region implement MonoBehaviour
	/// <summary>
	/// Pre-creates ten cells; getCacheCell adds more when none are free, so the pool only grows.
	/// </summary>
	void Start()
	{
		// Must PreCache
		for (int i = 0; i < 10; ++i)
		{
			createCacheCell();
		}
	}

	public void SetBuffPool(BuffPool buffPool, BuffUI buffUI)
	{
		m_buffPool = buffPool;
		m_buffUI = buffUI;
	}
	#endregion

	#region private
#region cache_control
	/// <summary>
	/// Parents a copy of the grid's item prefab under the grid at unit scale; only copies carrying
	/// a BuffDetailCell are pooled, and without a grid or prefab it returns null.
	/// </summary>
	private BuffDetailCell createCacheCell()
	{
		if (null != m_scrollViewGrid && null != m_scrollViewGrid.scrollViewItem)
		{
			GameObject cellObj = Instantiate(m_scrollViewGrid.scrollViewItem);
			if (cellObj)
			{
				cellObj.transform.parent = m_scrollViewGrid.transform;
				cellObj.transform.localScale = Vector3.one;
				cellObj.transform.localPosition = Vector3.zero;

				BuffDetailCell cell = cellObj.GetComponent<BuffDetailCell>();
				if (cell) {
					m_cells.Add(cell);
				}

				return cell;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first cell in Cache status, scanning in creation order, and creates a new one
	/// only when none is free.
	/// </summary>
	private BuffDetailCell getCacheCell()
	{
		for (int i = 0; i < m_cells.Count; ++i)
		{
			if (BuffDetailCell.Status.Cache == m_cells[i].status)
			{
				return m_cells[i];
			}
		}

		return createCacheCell();
	}
#endregion

	#region show_control
	/// <summary>
	/// Hides cells left from the previous Show so repeated Show or Refresh calls don't stack
	/// entries.
	/// </summary>
	private void clear()
	{
		for (int i = 0; i < m_cells.Count; ++i)
		{
			if( BuffDetailCell.Status.Show == m_cells[i].status)
			{
				m_cells[i].Hide();
			}
		}
	}

	private void topPosition()
	{
		if( m_scrollView ) {
			// Springs the scroll view back to the origin at strength 8, scrolling the list to its
			// top.
			SpringPanel.Begin( m_scrollView.gameObject,new Vector3(0f,0f,0f), 8f );
		}
	}
#endregion
	#endregion

#region public
	public void Toggle()
	{
		if( Status.Show == m_status ) {
			Hide();
		}
		else {
			Show();
		}
	}
	public void Show()
	{
		m_status = Status.Show;
		if(m_layer) {
			// The layer opens only when a pool is set, even though status becomes Show either way.
			m_layer.SetActive(null != m_buffPool);
		}

		clear();

		if (null != m_buffPool) {
			if (null != m_buffPool.TeamBuffIds) {
				for (int i = 0; i < m_buffPool.TeamBuffIds.Count; ++i) {
					TeamBuffData teamBuffData = TeamBuffTable.GetData (m_buffPool.TeamBuffIds [i]);
					if (teamBuffData)
					{
						foreach (KeyValuePair<BuffType, float> kvp in teamBuffData.Datas)
						{
							// HP, Attack and Defence become their team variants; any other key
							// stays None but is still listed if its value is positive.
							BuffType buffType = BuffType.None;
							if (BuffType.HP == kvp.Key)
							{
								buffType = BuffType.TeamHP;
							}
							else if (BuffType.Attack == kvp.Key)
							{
								buffType = BuffType.TeamAttack;
							}
							else if (BuffType.Defence == kvp.Key)
							{
								buffType = BuffType.TeamDefence;
							}

							if (0f < kvp.Value)
							{
								BuffDetailCell cell = getCacheCell();
								if (cell)
								{
									// The label is the localized text for the key's team buff
									// name, followed by the team buff's name in parentheses.
									cell.ShowTeamBuff(buffType, kvp.Value, string.Format("{0}({1})",LangPack.Get(string.Format("TeamBuff{0}", kvp.Key.ToString())),teamBuffData.name));
								}
							}
						}
					}
				}
			}

			foreach (var kvp in m_buffUI.Cells)
			{
				// Skips every key whose enum value lies from SpiritAttack through SpiritHP
				// inclusive; only the remaining cells are listed.
				if( (int)BuffType.SpiritAttack > (int)kvp.Key || (int)BuffType.SpiritHP < (int)kvp.Key)
				{
					float value = kvp.Value.value;
					if (0f < value)
					{
						BuffDetailCell cell = getCacheCell();
						if (cell)
						{
							cell.Show(kvp.Value.buffType, value);
						}
					}
				}
			}

			m_scrollViewGrid.reposition();

			Vector3 localPosition = m_defaultPosition;
			// Integer division gives one extra row per five buffs: 7 valid buffs give (7-1)/5 = 1,
			// a drop of 35; 1 to 5 buffs, or none, give 0.
			localPosition.y -= DEFAULT_CELL_HEIGHT * (Mathf.Max( m_buffUI.GetValidBuffList().Count-1 , 0) / 5);

			cacheTransform.localPosition = localPosition;
		}

		topPosition();
	}

	public void Refresh()
	{
		if( Status.Show == m_status ) {
			Show();
		}
	}

	public void Hide()
	{
		m_status = Status.Hide;
		if( m_layer ) {
			m_layer.SetActive( false );
		}
	}
#endregion
}

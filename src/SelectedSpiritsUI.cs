/*
 * Manages a fixed set of selection cells: Add fills the first hidden cell and returns false when
 * none is free, UnSelect notifies listeners and can hide matching cells, and Clear hides them all.
 */
using UnityEngine;

public class SelectedSpiritsUI : MonoBehaviour {
	public SelectedSpiritCell[] m_cells;
	public System.Action<InventoryData> OnUnselect;

	private void Start() {
		for (int i=0; i<m_cells.Length; i++)
			m_cells[i].SetIndex(i);
	}

	public bool Add(InventoryData data) {
		for (int i=0; i<m_cells.Length; i++) {
			if (m_cells[i].cellStats == CellStatus.Hide) {
				m_cells[i].Show(data);
				return true;
			}
		}
		return false;
	}

	public void UnSelect(InventoryData data, bool isCellUnselect = false) {
		if (OnUnselect != null)
			OnUnselect( data );

		if (isCellUnselect)
		{
			for (int i=0; i<m_cells.Length; i++) {
				// Compares references, so every cell holding this exact object is hidden.
				if((object)m_cells[i].Data != (object)data)
					continue;

				m_cells[i].Hide();
			}
		}
	}

	public void Clear() {
		for (int i=0; i<m_cells.Length; i++)
			m_cells[i].Hide();
	}
}

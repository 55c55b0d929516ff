/*
 * Shows inventory entries as a virtual list of rows and tracks the selected ones. Init gives the
 * list view its row-count and row-fill callbacks, and each row cell receives its slice of m_datas
 * plus this object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PossessionSpiritUI : RHMonoBehaviour {
    private int DEFAULT_COL = 6;
    public CUIListView m_ListView;
    private List<InventoryData> m_datas = new List<InventoryData>();
    private bool m_init;
    private List<InventoryData> m_selectDatas = new List<InventoryData>();

    public Action OnChange;

    public Action<SpiritCell> OnSelect;

    public List<InventoryData> SelectDatas {
        get { return m_selectDatas; }
    }


    public void OnUpdateItem(int index, GameObject go) {
        var datas = new List<InventoryData>();
        for (var i = index * DEFAULT_COL; i < index * DEFAULT_COL + DEFAULT_COL + 1; i++)
            if (i < m_datas.Count)
                datas.Add(m_datas[i]);

        var rowCell = go.GetComponent<SpiritRowCell>();
        if (rowCell) rowCell.Show(datas, this);
    }

    public int OnGetItemCount() {
        // Equals count / 6 + 1, so there is always at least one row: 0 entries give 1, 7 give 2,
        // 12 give 3.
        return (m_datas.Count + DEFAULT_COL) / DEFAULT_COL;
    }

    public void Init(List<InventoryData> datas) {
        m_datas = datas;
        // Callbacks are wired once; later calls only swap m_datas, which appears after Refresh.
        if (m_ListView != null && !m_init) {
            m_init = true;
            m_ListView.OnUpdateItem = OnUpdateItem;
            m_ListView.OnGetItemCount = OnGetItemCount;
            m_ListView.Init();
        }
    }

    public void Refresh() {
        if (m_ListView != null) m_ListView.Refresh();
    }

    public void Add(InventoryData data) {
        SelectDatas.Add(data);

        Refresh();
    }

    public void Select(InventoryData data) {
        // Clearing first keeps one selected entry, unlike Add.
        Clear();
        SelectDatas.Add(data);

        Refresh();
    }

    public void Clear() {
        SelectDatas.Clear();
    }


    /// <summary>
    /// Only notifies listeners and leaves SelectDatas unchanged.
    /// </summary>
    public void Select(SpiritCell cell) {
        if (cell && cell.Data) {
            if (OnSelect != null) OnSelect(cell);
            if (OnChange != null) OnChange();
        }
    }

    public void Unselect(InventoryData data) {
        if (SelectDatas.Contains(data)) {
            SelectDatas.Remove(data);
            Refresh();

            if (OnChange != null) OnChange();
        }
    }
}

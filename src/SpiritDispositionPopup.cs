/*
 * Lets the player put spirits on one dragon and take them off. Refresh draws the fixed slot cells,
 * only as many as SoulMax, then gathers every inventory spirit not reported as equipped and shows
 * them in a pooled list, growing the pool as needed and hiding spare cells. Both click handlers go
 * through post, which sends the dragon key and slot order number. On success the dragon is told
 * its spirits changed, this popup redraws, and the detail popup named in the data refreshes.
 * Nothing changes on screen until the server answers.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Equips spirits on a dragon. The slot cells show the dragon's spirits; tapping a filled slot
/// takes its spirit off, tapping an owned free spirit puts it in the first empty slot. The
/// server's reply updates the dragon, then the detail popup is refreshed.
/// </summary>
public class SpiritDispositionPopup : PopupUI
{
    public SpiritCell[] m_slotCells;
    public GameObject m_cellItem;
    public UIGrid m_grid;
    public GameObject m_emptyObject;

    SpiritDispositionPopupData m_popupData;
    /// <summary>
    /// Pool of list cells: created on demand, never destroyed, hidden when not needed.
    /// </summary>
    List<SpiritCell> m_cells = new List<SpiritCell>();
    /// <summary>
    /// Maps each visible list cell to the spirit it shows. It is cleared on every Refresh, so a
    /// hidden cell has no entry and its click is ignored.
    /// </summary>
    Dictionary<SpiritCell, Spirit> m_cellSpirits = new Dictionary<SpiritCell, Spirit>();

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        m_popupData = popupData as SpiritDispositionPopupData;
        Refresh();
        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public override void Refresh()
    {
        // Without popup data or a dragon, only the base refresh runs.
        if (m_popupData && m_popupData.dragon)
        {
            Unit dragon = m_popupData.dragon;
            for (int i = 0; i < m_slotCells.Length; i++)
            {
                // For example, with SoulMax 2 and three slot cells, slots 0 and 1 show and slot 2
                // is hidden.
                m_slotCells[i].cacheGameObject.SetActive(dragon.UnitData.SoulMax > i);
                m_slotCells[i].Index = i;
                m_slotCells[i].OnClick = onClickSlot;
                // EquipSpirit is keyed by slot order number; a missing key draws the slot as
                // empty.
                m_slotCells[i].Show(dragon.EquipSpirit.ContainsKey(i) ? dragon.EquipSpirit[i] : null);
            }

            List<Spirit> spirits = new List<Spirit>();
            foreach (KeyValuePair<int, InventoryData> element in DDUser.Instance.InventoryDatas)
            {
                // List order follows the inventory dictionary's enumeration order.
                if (element.Value.Spirit && !DDUser.Instance.IsEquipSpirit(element.Value.Spirit))
                {
                    spirits.Add(element.Value.Spirit);
                }
            }

            m_cellSpirits.Clear();
            for (int i = 0; i < spirits.Count; i++)
            {
                // A new cell is created only when the pool is short; its click handler is wired
                // once, at creation.
                if (m_cells.Count <= i)
                {
                    GameObject go = Instantiate(m_cellItem) as GameObject;
                    go.transform.parent = m_grid ? m_grid.transform : transform;
                    go.transform.localScale = Vector3.one;
                    SpiritCell cell = go.GetComponent<SpiritCell>();
                    cell.OnClick = onClickSpirit;
                    m_cells.Add(cell);
                }
                m_cells[i].cacheGameObject.SetActive(true);
                m_cells[i].Show(spirits[i]);
                m_cellSpirits[m_cells[i]] = spirits[i];
            }

            // Cells left over from a longer earlier list are hidden, not destroyed.
            for (int i = spirits.Count; i < m_cells.Count; i++)
            {
                m_cells[i].cacheGameObject.SetActive(false);
            }

            if (m_emptyObject)
            {
                m_emptyObject.SetActive(spirits.Count == 0);
            }

            if (m_grid)
            {
                m_grid.Reposition();
            }
        }
        base.Refresh();
    }

    void onClickSlot(SpiritCell cell)
    {
        Unit dragon = m_popupData.dragon;
        // Tapping an empty slot does nothing.
        if (dragon.EquipSpirit.ContainsKey(cell.Index))
        {
            post(Config.URL_SOUL_UNEQUIP, new Dictionary<string, object>()
            {
                { "hasDragonId", dragon.Key },
                { "orderNumber", cell.Index },
            });
        }
    }

    void onClickSpirit(SpiritCell cell)
    {
        Unit dragon = m_popupData.dragon;
        Spirit spirit;
        if (!m_cellSpirits.TryGetValue(cell, out spirit))
        {
            return;
        }

        // Takes the lowest free order number. For example, with slots 0 and 2 filled and SoulMax
        // 3, the spirit goes to order 1.
        for (int i = 0; i < dragon.UnitData.SoulMax; i++)
        {
            if (!dragon.EquipSpirit.ContainsKey(i))
            {
                post(Config.URL_SOUL_EQUIP, new Dictionary<string, object>()
                {
                    { "hasDragonId", dragon.Key },
                    { "hasSoulId", spirit.Key },
                    { "orderNumber", i },
                });
                return;
            }
        }
        // Every slot up to SoulMax is filled, so the player is told instead of sending a request.
        PopupUI.ShowPopup(PopupType.CommonMessagePopup, new CommonMessagePopupData(LangPack.Get("SpiritSlotFull")));
    }

    void post(string url, Dictionary<string, object> body)
    {
        // The click sound plays before the request, whatever the server answers.
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        DDUser.Instance.SynchronizationPost(url, body, (DDWWW.HttpStatus httpStatus, JSONObject data) =>
        {
            // On failure the popup stays as it was.
            if (data.GetInt("success") == 1)
            {
                // The dragon is notified before the redraws, so both popups draw the state after
                // the change.
                m_popupData.dragon.ExcuteOnChangeSpirit();
                Refresh();
                if (m_popupData.detailPopup)
                {
                    m_popupData.detailPopup.Refresh();
                }
            }
        }, true);
    }
}

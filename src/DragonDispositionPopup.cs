/*
 * Lets the user place owned dragons into ten fixed disposition slots and release them.
 * SetPopupInfo gathers every inventory entry that holds a unit for a scrolling row list, creates
 * the ten slot cells, selects the slot already holding the dragon passed in or else the first
 * empty one, and wires the quick-slot menu. The user picks a slot with onSelectCell and a held
 * dragon with onSelectHoldDragon; onClickDisposition then places it and onClickRelease empties a
 * slot, either through a server post or directly in DDUser. After each change, Refresh redraws the
 * slots, the remaining-slot count and the list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 드래곤 배치 팝업의 팝업 정보이다.
/// </summary>
public class DragonDispositionPopupData : PopupData
{
    /// <summary>
    /// 현재 선택된 드래곤 객체
    /// </summary>
    public Unit dragon;
    /// <summary>
    /// 생성자
    /// </summary>
    public DragonDispositionPopupData(Unit dragon)
    {
        this.dragon = dragon;
    }
}

public class DragonDispositionPopup : PopupUI
{
    public UIGrid m_grid;
    public GameObject m_cellItem;
    public Transform m_parent;
    public UILabel m_remainSlotLabel;
    public dhToggleButtonsB m_slotMenu;

    DragonDispositionPopupData m_popupData = null;
    public CUIListView m_ListView;
    /// <summary>
    /// Set once the row containing SelectHoldDragonData has been drawn and its cell stored, so
    /// later row updates stop searching.
    /// </summary>
    bool isFirstSelected = false;

    DragonDispositionCell m_selectCell = null;

    /// <summary>
    /// The held dragon that onClickDisposition places; seeded from the dragon passed in and
    /// replaced by onSelectHoldDragon.
    /// </summary>
    public InventoryData SelectHoldDragonData = null;
    DragonDispositionHoldCell m_selectHoldDragonCell = null;

    /// <summary>
    /// Indexed by slot index; DispositionDragons keys and indices reported by DDUser are used
    /// directly as indices, so they must fall within the ten created cells.
    /// </summary>
    private List<DragonDispositionCell> m_cells = new List<DragonDispositionCell>();

    int DEFAULT_COL = 6;
    private List<InventoryData> m_dragonDatas = new List<InventoryData>();

    /// <summary>
    /// The list view calls this per row; entries are taken from index * DEFAULT_COL onward, and
    /// positions past the end of m_dragonDatas are skipped, so the last row may be short.
    /// </summary>
    public void OnUpdateItem(int index, GameObject go)
    {
        List<InventoryData> invens = new List<InventoryData>();
        for (int i = index * DEFAULT_COL; i < index * DEFAULT_COL + DEFAULT_COL + 1; i++)
        {
            if (i < m_dragonDatas.Count)
            {
                invens.Add(m_dragonDatas[i]);
            }
        }


        DragonDispositionHoldRowCell grollCell = go.GetComponent<DragonDispositionHoldRowCell>();
        if (grollCell != null)
        {
            grollCell.Show(invens, this);
            // The first time the row holding the preselected dragon is drawn, that cell becomes
            // m_selectHoldDragonCell so a later selection can unselect it.
            if (!isFirstSelected)
            {
                for (int i = 0; i < invens.Count; i++)
                {
                    if (invens[i] == SelectHoldDragonData)
                    {
                        m_selectHoldDragonCell = grollCell.GetCell(i);
                        isFirstSelected = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Cleared while a server placement is pending, so onSelectCell ignores slot clicks until the
    /// response arrives.
    /// </summary>
    private bool m_validSelectCell = true;

    /// <summary>
    /// (Count + 6) / 6 rows: 0 entries give 1, 5 give 1, 6 give 2, 13 give 3.
    /// </summary>
    public int OnGetItemCount()
    {
        return (m_dragonDatas.Count + DEFAULT_COL) / DEFAULT_COL;
    }

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        DragonDispositionPopupData dragonDispositionPopupData = popupData as DragonDispositionPopupData;
        m_popupData = dragonDispositionPopupData;


        // Only inventory entries that hold a unit enter the list.
        foreach (KeyValuePair<int, InventoryData> kv in DDUser.Instance.InventoryDatas)
        {
            if (kv.Value.Unit)
            {
                m_dragonDatas.Add(kv.Value);
            }
        }


        // Finds the inventory entry for the dragon passed in so the list can preselect it.
        if (dragonDispositionPopupData && dragonDispositionPopupData.dragon)
        {
            SelectHoldDragonData = DDUser.Instance.GetInventoryData(dragonDispositionPopupData.dragon);
        }

        if (m_cellItem && m_grid && m_parent)
        {
            // 배치 드래곤 갯수(10개 고정)
            for (int i = 0; i < 10; i++)
            {
                GameObject cell = Instantiate(m_cellItem);
                if (cell)
                {
                    // Each cell is parented under m_parent at unit scale and given slot index i,
                    // so m_cells[i] is slot i as long as every instance has the component.
                    cell.transform.parent = m_parent;
                    cell.transform.localScale = Vector3.one;

                    DragonDispositionCell dragonDispositionCell = cell.GetComponent<DragonDispositionCell>();
                    if (dragonDispositionCell)
                    {
                        dragonDispositionCell.SetDragonDispositionPopup(this);
                        dragonDispositionCell.SetIndex(i);
                        m_cells.Add(dragonDispositionCell);
                    }
                }
            }

            bool containsPushDragon = false;

            // If the dragon passed in is already placed, its slot becomes the selected cell;
            // otherwise the first empty slot is chosen.
            foreach (KeyValuePair<int, Unit> kv in DDUser.Instance.DispositionDragons)
            {
                if (dragonDispositionPopupData && dragonDispositionPopupData.dragon
                    && dragonDispositionPopupData.dragon == kv.Value && DDUser.Instance.isDispositionDragon(kv.Value))
                {
                    containsPushDragon = true;
                    onSelectCell(m_cells[kv.Key]);
                }
            }

            if (!containsPushDragon)
            {
                AutoSelectEmptyCell();
            }
        }

        // The list view pulls rows through these two callbacks, which is why m_dragonDatas is
        // filled before Init.
        if (m_ListView != null)
        {
            m_ListView.OnUpdateItem = OnUpdateItem;
            m_ListView.OnGetItemCount = OnGetItemCount;
            m_ListView.Init();
        }

        if (m_slotMenu)
        {
            // Quick numbers are 1-based in DDUser and in the request, while the menu index is
            // 0-based.
            m_slotMenu.SetSelectIndex(DDUser.Instance.DragonSlotQuickNumber - 1);
            m_slotMenu.OnChange = (int index) =>
            {
                // Acts only on server builds and only when a different quick slot is chosen; the
                // local disposition is cleared before the request, the indicator stays up
                // meanwhile, and a successful response redraws the popup.
                if (Config.isServer && DDUser.Instance.DragonSlotQuickNumber - 1 != index)
                {
                    CommonIndicatorManager.instance.Show();

                    // 배치 드래곤 슬롯 초기화
                    DDUser.Instance.ClearDragonDispoistion();

                    SA.Common.Pattern.Singleton<DDWWW>.Instance.Post(Config.URL_CHANGE_DRAGON_QUICK_SLOT
                            , new Dictionary<string, object>(){{ "quickNumber", index + 1 }}
                            , (DDWWW.HttpStatus httpStatus, JSONObject jsonData) =>
                            {
                                if (jsonData.GetInt("success") == 1)
                                {
                                    Refresh();
                                }

                                // Hide is called with Config.CHANGE_SLOT_DELAY_SEC whether or not
                                // the request succeeded.
                                CommonIndicatorManager.instance.Hide(Config.CHANGE_SLOT_DELAY_SEC);
                            }, true);
                }
            };
        }
        
        Refresh();

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public override void Refresh()
    {
        // Only slots present in DispositionDragons are redrawn; emptied slots depend on the Hide
        // calls made during placement and release.
        foreach (KeyValuePair<int, Unit> kv in DDUser.Instance.DispositionDragons)
        {
            m_cells[kv.Key].Show(kv.Value);
        }

        if (m_remainSlotLabel)
        {
            // The first argument is the maximum slot count minus the number placed, the second is
            // the maximum.
            m_remainSlotLabel.text = string.Format(LangPack.Get("RamainSlot"),
                                                   DDUser.MAX_DISPOSITION_DRAGON_SLOT - DDUser.Instance.GetDispositionDragonCount(),
                                                   DDUser.MAX_DISPOSITION_DRAGON_SLOT);
        }

        if (m_ListView != null)
        {
            m_ListView.Refresh();
        }

        base.Refresh();
    }


    /// <summary>
    /// Selects the lowest-index slot whose cell shows no dragon; if every slot is filled, the
    /// selection is left as it was.
    /// </summary>
    public void AutoSelectEmptyCell()
    {
        for (int i = 0; i < m_cells.Count; i++)
        {
            if (!m_cells[i].Dragon)
            {
                onSelectCell(m_cells[i]);
                break;
            }
        }
    }

    public void onSelectCell(DragonDispositionCell cell)
    {
        // Ignored while a server placement is pending; otherwise the previous cell is unselected
        // first, and a null cell just clears the selection.
        if (m_validSelectCell)
        {
            if (m_selectCell)
            {
                m_selectCell.Unselect();
            }

            m_selectCell = cell;

            if (cell)
            {
                cell.Select();
            }
        }
    }

    /// <summary>
    /// Never blocked, unlike slot selection; passing null unselects the current cell but leaves
    /// SelectHoldDragonData unchanged.
    /// </summary>
    public void onSelectHoldDragon(DragonDispositionHoldCell cell)
    {
        if (m_selectHoldDragonCell)
        {
            m_selectHoldDragonCell.Unselect();
        }

        if (cell)
        {
            // 선택된 드래곤 설정
            SelectHoldDragonData = cell.Data;
            cell.Select();
        }

        m_selectHoldDragonCell = cell;
    }

    public void onClickDisposition()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.equip.ToString(), false);

        // Requires a selected slot and a held entry that has a unit.
        if (m_selectCell && SelectHoldDragonData && SelectHoldDragonData.Unit)
        {
            Unit dragon = null;
            if (DDUser.Instance.DispositionDragons.ContainsKey(m_selectCell.index))
            {
                dragon = DDUser.Instance.DispositionDragons[m_selectCell.index];
            }

            // The slot's current dragon and the dragon being placed must both be free of
            // ChangeLock; an empty slot passes the first check.
            if (dragon == null || (dragon && !dragon.ChangeLock))
            {
                if (!SelectHoldDragonData.Unit.ChangeLock)
                {
                    if (Config.isServer)
                    {
                        // Blocks slot selection until the response callback re-enables it.
                        m_validSelectCell = false;
                        DDUser.Instance.SynchronizationPost(Config.URL_SET_DRAGON_SLOT
                        , new Dictionary<string, object>{
                                                        { "hasDragonId",    SelectHoldDragonData.Unit.Key },
														{ "slotIndex",      m_selectCell.index },
		                                                { "quickNumber",    DDUser.Instance.DragonSlotQuickNumber }
													}
                        , (DDWWW.HttpStatus httpStatus, JSONObject data) =>
                        {
                            if (data.GetInt("success") == 1)
                            {
                                JSONObject resultData = data.GetJSONObject("result");
                                if (resultData != null)
                                {
                                    // The server's slot list replaces the local disposition,
                                    // hiding each cell index DDUser reports; then the selected
                                    // cell shows the new dragon and the result is saved locally.
                                    DDUser.Instance.UpdateDispositionDragons(resultData.GetJSONList("dragonSlots"), (int index) =>
                                    {
                                        m_cells[index].Hide();
                                    });

                                    m_selectCell.Show(SelectHoldDragonData.Unit);
                                    DDUser.Instance.SaveLocalDispositionDragonData();
                                    Refresh();
                                }
                            }

                            // Runs after success and failure alike, so selection unlocks and the
                            // first empty slot is selected after every response.
                            m_validSelectCell = true;
                            AutoSelectEmptyCell();
                        });
                    }
                    else
                    {
                        // Without a server the cell is shown first, DDUser records the placement
                        // and hides any cell index it reports, and the slot selection is then
                        // dropped.
                        m_selectCell.Show(SelectHoldDragonData.Unit);
                        DDUser.Instance.AddDispositionDragon(m_selectCell.index, SelectHoldDragonData.Unit, (int index) =>
                        {
                            m_cells[index].Hide();
                        });
                        m_selectCell.Unselect();
                        m_selectCell = null;
                        Refresh();
                    }
                }
            }
        }
    }

    public void onClickRelease()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);
        
        // Release requires a selected slot holding a dragon without ChangeLock.
        if (m_selectCell && m_selectCell.Dragon && !m_selectCell.Dragon.ChangeLock)
        {
            if (Config.isServer)
            {
                // The server path hides the released cell and redraws in the callback, whatever
                // the success flag says.
                DDUser.Instance.ReleaseDispositionDragon(m_selectCell.Dragon, (bool success) =>
                {
                    if (m_cells[m_selectCell.index])
                    {
                        m_cells[m_selectCell.index].Hide();
                    }
                    Refresh();
                });
            }
            else
            {
                // Without a server the slot is released by index and the popup redraws at once.
                DDUser.Instance.ReleaseDispositionDragon(m_selectCell.index);
                if (m_cells[m_selectCell.index])
                {
                    m_cells[m_selectCell.index].Hide();
                }
                Refresh();
            }
        }
    }
}

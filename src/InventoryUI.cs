/*
 * Drives the inventory list view and the selection state it shares with QuickSlotUI and the action
 * menu. GetData wires the list callbacks; rows are then built on demand from DDUser's slot map,
 * which is keyed from 1. Each tap in onSelectCell equips a quick slot, moves the selected object
 * to an empty slot, deselects, or selects. Sell, sort and slot purchase act through DDUser and
 * redraw through Refresh.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Inventory grid over DDUser.InventoryDatas: one InventoryRowCell of DEFAULT_COL cells per list row.
/// Tapping a cell selects it; with a quick slot selected, tapping an item puts it in that slot, and
/// with a cell selected, tapping an empty slot moves the selected object there.
/// </summary>
public class InventoryUI : UI_Singleton<InventoryUI>
{
    /// <summary>
    /// The status is Select while a cell is selected and None after the selection is released.
    /// </summary>
    public enum ActionStatus
    {
        None,
        Select,
    }

    public const int DEFAULT_COL = 4;
    public const int DEFAULT_INVENTORY_COUNT = 20;

    public CUIListView m_ListView;
    public BuyInventorySlotUI m_buyInventorySlotUI;
    public GameObject m_actionMenuObject;

    /// <summary>
    /// Set by onSelectCell and ReleaseSelectInventoryCell; other code can set it through
    /// SetActionStatus.
    /// </summary>
    public ActionStatus actionStatus { get; protected set; }

    /// <summary>
    /// The selected slot, or null. Only one slot is selected at a time, because a new selection
    /// releases the old one first.
    /// </summary>
    public InventoryData SelectInventoryData { get; protected set; }

    public void SetActionStatus(ActionStatus status)
    {
        actionStatus = status;
    }

    /// <summary>
    /// Binds the list to the loaded inventory; called once the player's data is in.
    /// </summary>
    public void GetData()
    {
        if (m_ListView)
        {
            // The callbacks are assigned before Init, so they are already in place when Init runs.
            m_ListView.OnGetItemCount = OnGetItemCount;
            m_ListView.OnUpdateItem = OnUpdateItem;
            m_ListView.Init();
        }
        updateInventorySlotEnchant();
    }

    /// <summary>
    /// The row count comes from the highest slot key, not the number of entries, rounded up to
    /// whole rows. A highest key of 9 with 4 columns gives (9 + 3) / 4 = 3 rows, and an empty
    /// inventory gives 0.
    /// </summary>
    int OnGetItemCount()
    {
        int max = 0;
        foreach (var e in DDUser.Instance.InventoryDatas)
        {
            max = Mathf.Max(max, e.Key);
        }
        return (max + DEFAULT_COL - 1) / DEFAULT_COL;
    }

    void OnUpdateItem(int index, GameObject go)
    {
        InventoryRowCell row = go.GetComponent<InventoryRowCell>();
        if (row)
        {
            Dictionary<int, InventoryData> dict = new Dictionary<int, InventoryData>();
            // Slot keys start at 1: row 0 holds keys 1 to 4, and row 2 holds keys 9 to 12.
            for (int i = 1; i <= DEFAULT_COL; ++i)
            {
                InventoryData data = DDUser.Instance.GetInventoryData(index * DEFAULT_COL + i);
                // Keys without an InventoryData are left out, so the row only receives slots that
                // exist.
                if (data)
                {
                    dict.Add(index * DEFAULT_COL + i, data);
                }
            }
            row.Show(dict);
        }
    }

    public override void Refresh()
    {
        if (m_ListView)
        {
            m_ListView.Refresh();
        }
    }

    public InventoryCell GetInventoryCell(int index)
    {
        return GetInventoryCell(DDUser.Instance.GetInventoryData(index));
    }

    public InventoryCell GetInventoryCell(InventoryData data)
    {
        // Returns null when there is no slot, or when the slot's cell is not an InventoryCell.
        return data ? data.InventoryCell as InventoryCell : null;
    }

    public void onSelectCell(InventoryCell cell, Action<bool> callback = null)
    {
        // A tap on nothing, or on a cell with no slot data, reports false and changes nothing.
        if (!cell || !cell.Data)
        {
            if (callback != null) callback(false);
            return;
        }

        // First rule: if a quick slot is waiting, tapping an item equips it there and Equip
        // receives the callback. The quick slot cell is copied before the release, because the
        // release may clear SelectQuickSlotCell.
        if (UI_Singleton<QuickSlotUI>.Instance.SelectQuickSlotCell && cell.Data.Item)
        {
            QuickSlotCell quickSlotCell = UI_Singleton<QuickSlotUI>.Instance.SelectQuickSlotCell;
            UI_Singleton<QuickSlotUI>.Instance.ReleaseSelectQuickSlotCell();
            UI_Singleton<QuickSlotUI>.Instance.Equip(quickSlotCell.Index, cell.Data.Item, callback);
            return;
        }

        // Second rule: if the selected slot holds an object and the tapped slot is empty, the
        // object moves, provided DDUser.InventoryValidSwap allows it. The object is marked isSwap
        // and the slots are saved.
        if (SelectInventoryData && SelectInventoryData != cell.Data && SelectInventoryData.Data && !cell.Data.Data && DDUser.InventoryValidSwap)
        {
            InventoryObject obj = SelectInventoryData.Data;
            InventoryData from = SelectInventoryData;
            ReleaseSelectInventoryCell();
            HideActionMenu();
            obj.isSwap = true;
            // The source is cleared before the target is set, so the object is never in two slots
            // at once.
            from.SetInventoryObject(null);
            cell.Data.SetInventoryObject(obj);
            DDUser.Instance.SaveInventoryDatas();
            if (callback != null) callback(true);
            return;
        }

        // Tapping the selected slot again deselects it and reports false.
        if (SelectInventoryData == cell.Data)
        {
            ReleaseSelectInventoryCell();
            HideActionMenu();
            if (callback != null) callback(false);
            return;
        }

        // Otherwise the tap selects: the old selection is released first, then the new slot is
        // stored and its cell refreshed.
        ReleaseSelectInventoryCell();
        SelectInventoryData = cell.Data;
        cell.Refresh();
        SetActionStatus(ActionStatus.Select);
        if (m_actionMenuObject)
        {
            // The action menu shows only when the slot holds an object; an empty slot can be
            // selected without it.
            m_actionMenuObject.SetActive(cell.Data.Data);
        }
        if (callback != null) callback(true);
    }

    public void ReleaseSelectInventoryCell()
    {
        // The selection is cleared before Unselect runs, so any code that Unselect triggers
        // already sees no selection.
        InventoryData data = SelectInventoryData;
        SelectInventoryData = null;
        if (data)
        {
            data.Unselect();
        }
        SetActionStatus(ActionStatus.None);
    }

    public void HideActionMenu()
    {
        if (m_actionMenuObject)
        {
            m_actionMenuObject.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the detail popup of the selected slot: dragon detail for a dragon, item detail for an item.
    /// </summary>
    public PopupUI ShowDetailPopup()
    {
        if (!SelectInventoryData || !SelectInventoryData.Data)
        {
            return null;
        }
        // Dragons are checked before items; a slot holding neither opens nothing and returns null.
        if (SelectInventoryData.Unit)
        {
            return PopupUI.ShowPopup(PopupType.DragonDetailInfoPopup, new DragonDetailInfoPopupData(SelectInventoryData.Unit));
        }
        if (SelectInventoryData.Item)
        {
            return PopupUI.ShowPopup(PopupType.ItemDetailInfoPopup, new ItemDetailInfoPopupData(SelectInventoryData));
        }
        return null;
    }

    public void onClickDetail()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        ShowDetailPopup();
    }

    /// <summary>
    /// Offers the selected slot for sale at its table price; on OK the server takes it and pays the gold.
    /// </summary>
    public void onClickSell()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        InventoryObject obj = SelectInventoryData ? SelectInventoryData.Data : null;
        // Selling needs a selected slot that holds an object; otherwise the tap only plays the
        // sound.
        if (!obj)
        {
            return;
        }
        PopupUI.ShowPopup(PopupType.SellPopup, new SellPopupData(obj), () =>
        {
            // The request is sent only when the popup's OK is pressed. The selection and menu are
            // cleared only when the reply has success 1, so a refused sale leaves the slot
            // selected.
            DDUser.Instance.SynchronizationPost(Config.URL_SELL, new Dictionary<string, object>() { { "type", (int)obj.type }, { "key", obj.Key } }, (httpStatus, data) =>
            {
                if (data.GetInt("success") == 1)
                {
                    ReleaseSelectInventoryCell();
                    HideActionMenu();
                }
            }, true);
        });
    }

    /// <summary>
    /// Packs the slots in sort order; the moves reach the server with the next guarded request.
    /// </summary>
    public void onClickSort()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        HideActionMenu();
        DDUser.Instance.SortInventoryDatas(SortType.Default);
    }

    public void onClickBuySlot()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_buy.ToString());
        // A slot is bought only while the slot count is below the maximum, and the price and rows
        // are redrawn only after a successful purchase.
        if (!DDUser.Instance.InventorySlotInfo.isMax)
        {
            DDUser.Instance.BuyInventorySlot(success =>
            {
                if (success)
                {
                    updateInventorySlotEnchant();
                }
            });
        }
    }

    public void RefreshCell(InventoryObject obj)
    {
        InventoryData data = find(obj);
        if (data)
        {
            data.RefreshCell();
        }
    }

    public void Remove(InventoryObject obj)
    {
        InventoryData data = find(obj);
        if (data)
        {
            // If the removed object is the selected one, the selection and menu are released
            // first, so nothing still points at the emptied slot.
            if (SelectInventoryData == data)
            {
                ReleaseSelectInventoryCell();
                HideActionMenu();
            }
            data.Remove();
        }
    }

    /// <summary>
    /// Returns the slot that holds this exact object by reference, scanning every slot. Returns
    /// null for a null object or one that is not in the inventory.
    /// </summary>
    InventoryData find(InventoryObject obj)
    {
        if (obj)
        {
            foreach (var e in DDUser.Instance.InventoryDatas)
            {
                if (e.Value.Data == obj)
                {
                    return e.Value;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// The slot count or next price changed: redraw the price and the rows.
    /// </summary>
    public void updateInventorySlotEnchant()
    {
        if (m_buyInventorySlotUI)
        {
            // The price display is redrawn before the rows, and Refresh then updates the list
            // view.
            m_buyInventorySlotUI.Show();
        }
        Refresh();
    }
}

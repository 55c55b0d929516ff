using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The eight quick slots over DDUser.QuickSlots. Battle units use potions and food from here; an item
/// is put in a slot by selecting the slot and then the item in the inventory (or the other way round).
/// </summary>
public class QuickSlotUI : UI_Singleton<QuickSlotUI>
{
    public const int SLOT_COUNT = 8;

    public QuickSlotCell[] m_cells = new QuickSlotCell[0];

    public event Action<InventoryObject> OnEquipQuickSlot;
    public event Action<InventoryObject> OnUnequipQuickSlot;

    public ItemData currentUsePotion { get; protected set; }

    public QuickSlotCell SelectQuickSlotCell { get; protected set; }

    /// <summary>
    /// Makes sure every slot has its InventoryData and binds it to its cell.
    /// </summary>
    public void Load()
    {
        for (int i = 0; i < SLOT_COUNT; ++i)
        {
            DDUser.Instance.InsertQuickSlotData(i, new InventoryData(i));
            InventoryData data = DDUser.Instance.GetQuickSlotData(i);
            QuickSlotCell cell = GetQuickSlotCell(i);
            if (cell)
            {
                cell.SetIndex(i);
                data.SetInventoryCell(cell);
                cell.SetInventoryData(data);
            }
        }
        UpdateCurrentUsePotion();
    }

    public QuickSlotCell GetQuickSlotCell(int index)
    {
        if (m_cells != null && 0 <= index && index < m_cells.Length)
        {
            return m_cells[index];
        }
        return null;
    }

    public void onSelectQuickSlotCell(QuickSlotCell cell)
    {
        InventoryData selectData = UI_Singleton<InventoryUI>.Instance.SelectInventoryData;
        if (selectData && selectData.Item)
        {
            Item item = selectData.Item;
            UI_Singleton<InventoryUI>.Instance.ReleaseSelectInventoryCell();
            UI_Singleton<InventoryUI>.Instance.HideActionMenu();
            Equip(cell.Index, item, null);
            return;
        }

        QuickSlotCell pre = SelectQuickSlotCell;
        ReleaseSelectQuickSlotCell();
        if (pre != cell)
        {
            SelectQuickSlotCell = cell;
            cell.Select();
        }
    }

    public void ReleaseSelectQuickSlotCell()
    {
        if (SelectQuickSlotCell)
        {
            SelectQuickSlotCell.Unselect();
        }
        SelectQuickSlotCell = null;
    }

    /// <summary>
    /// Puts item in slot index; on the server the reply's itemSlots update the slots.
    /// </summary>
    public void Equip(int index, Item item, Action<bool> callback)
    {
        if (!item || 0 >= item.ItemData.QuickSlot)
        {
            SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_fail.ToString());
            if (callback != null) callback(false);
            return;
        }

        if (Config.isServer)
        {
            DDUser.Instance.SynchronizationPost(Config.URL_SET_QUICKSLOT, new Dictionary<string, object>()
            {
                {"hasItemId", item.Key},
                {"slotIndex", index}
            }, (httpStatus, data) =>
            {
                bool success = data.GetInt("success") == 1;
                if (success)
                {
                    onEquip(item);
                }
                if (callback != null) callback(success);
            }, true);
        }
        else
        {
            InventoryData pre = DDUser.Instance.GetQuickSlotData(item);
            if (pre)
            {
                DDUser.Instance.UpdateQuickSlot(pre.Index, null);
            }
            DDUser.Instance.UpdateQuickSlot(index, item);
            onEquip(item);
            if (callback != null) callback(true);
        }
    }

    void onEquip(Item item)
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.equip.ToString());
        if (OnEquipQuickSlot != null)
        {
            OnEquipQuickSlot(item);
        }
    }

    void onUnequip(InventoryObject obj)
    {
        if (OnUnequipQuickSlot != null)
        {
            OnUnequipQuickSlot(obj);
        }
    }

    /// <summary>
    /// The object left the inventory (used up or removed): its slot is emptied here only.
    /// </summary>
    public void Remove(InventoryObject obj)
    {
        InventoryData data = obj ? DDUser.Instance.GetQuickSlotData(obj) : null;
        if (data)
        {
            DDUser.Instance.UpdateQuickSlot(data.Index, null);
            onUnequip(obj);
        }
    }

    /// <summary>
    /// The player released the slot.
    /// </summary>
    public void Remove(QuickSlotCell cell)
    {
        ReleaseSelectQuickSlotCell();
        InventoryObject obj = cell.Data ? cell.Data.Data : null;
        if (!obj)
        {
            return;
        }

        if (Config.isServer)
        {
            DDUser.Instance.SynchronizationPost(Config.URL_RELEASE_QUICKSLOT, new Dictionary<string, object>()
            {
                {"slotIndex", cell.Index}
            }, (httpStatus, data) =>
            {
                if (data.GetInt("success") == 1)
                {
                    onUnequip(obj);
                }
            }, true);
        }
        else
        {
            DDUser.Instance.UpdateQuickSlot(cell.Index, null);
            onUnequip(obj);
        }
    }

    public void LockAllCell()
    {
        foreach (QuickSlotCell cell in m_cells)
        {
            if (cell) cell.Lock();
        }
    }

    public void UnlockAllCell()
    {
        foreach (QuickSlotCell cell in m_cells)
        {
            if (cell) cell.Lock(false);
        }
    }

    /// <summary>
    /// The HP potion the battle would drink next: the first one in slot order.
    /// </summary>
    public void UpdateCurrentUsePotion()
    {
        currentUsePotion = null;
        for (int i = 0; i < SLOT_COUNT; ++i)
        {
            InventoryData data = DDUser.Instance.GetQuickSlotData(i);
            if (data && data.Item && data.Item.ItemData.itemType == ItemType.HpPotion)
            {
                currentUsePotion = data.Item.ItemData;
                return;
            }
        }
    }

    /// <summary>
    /// Uses count of the first slotted item of itemType (of that element unless None) that is not
    /// locked or cooling down; index >= 0 looks at that slot only. callback gets null when nothing was used.
    /// </summary>
    public void Use(ItemType itemType, int count, int index, Elemental elemental, Action<ItemData> callback)
    {
        for (int i = 0; i < SLOT_COUNT; ++i)
        {
            if (0 <= index && index != i)
            {
                continue;
            }
            InventoryData data = DDUser.Instance.GetQuickSlotData(i);
            Item item = data ? data.Item : null;
            if (!item || item.ItemData.itemType != itemType || item.count < count)
            {
                continue;
            }
            if (elemental != Elemental.None && item.ItemData.elemental != elemental)
            {
                continue;
            }
            QuickSlotCell cell = GetQuickSlotCell(i);
            if (cell && cell.isLock)
            {
                continue;
            }
            if ((DateTime.Now - item.m_useDateTime).TotalSeconds < item.ItemData.Delay)
            {
                continue;
            }
            item.m_useDateTime = DateTime.Now;
            item.Use(count, itemData =>
            {
                UpdateCurrentUsePotion();
                if (callback != null) callback(itemData);
            });
            return;
        }
        if (callback != null) callback(null);
    }
}

/*
 * One inventory grid slot. It holds a fixed index mapped to a row and column through
 * InventoryUI.DEFAULT_COL, the object stored in it, and the cell view currently bound to it.
 * Placing an object stamps the slot index onto it and pushes it to the bound cell, playing the
 * open effect for new items. Remove, Unselect and RefreshCell are forwarded to the cell only when
 * one is bound. getSaveData writes the index and, for an occupied slot, its type plus unit or item
 * state as a JSON string.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventoryData : Nullable
{
    InventoryObject m_data = null;

    AbstractInventoryCell m_inventoryCell = null;

    public InventoryData(int index)
    {
        Index = index;
    }

    public int Index
    {
        get; protected set;
    }

    public int Row
    {
        get
        {
            // Row-major layout: if DEFAULT_COL were 5, index 12 gives row 12 / 5 = 2 and column 12
            // % 5 = 2.
            return Index / InventoryUI.DEFAULT_COL;
        }
    }

    public int Col
    {
        get
        {
            return Index % InventoryUI.DEFAULT_COL;
        }
    }

    public void SetIndex(int index)
    {
        Index = index;

        // Keeps the held object's SlotIndex in step when the slot is renumbered; an empty slot
        // only changes its own index.
        if (Data)
        {
            Data.SlotIndex = Index;
        }
    }


    public InventoryObject Data
    {
        get
        {
            return m_data;
        }

        set
        {
            m_data = value;
        }
    }

    public Item Item
    {
        get
        {
            return Data ? Data as Item : null;
        }
    }

    public Unit Unit
    {
        get
        {
            return Data ? Data as Unit : null;
        }
    }

    public Spirit Spirit
    {
        get
        {
            return Data ? Data as Spirit : null;
        }
    }

    public AbstractInventoryCell InventoryCell
    {
        get
        {
            return m_inventoryCell;
        }
    }

    public Dictionary<string, object> getSaveData()
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        dic.Add("Index", Index);

        if (Data)
        {
            dic.Add("Type", (int)Data.type);

            // Unit is tested before Item, so a spirit or other type records only Index and Type.
            if (Unit)
            {
                dic.Add("Unit", MiniJSON.Json.Serialize(Unit.getSaveData()));
            }
            else if (Item)
            {
                dic.Add("Item", MiniJSON.Json.Serialize(Item.getSaveData()));
            }
        }

        return dic;
    }

    public void SetInventoryObject( InventoryObject obj )
    {
        Data = obj;

        if( obj )
        {
            obj.SlotIndex = Index;
        }

        if (InventoryCell)
        {
            InventoryCell.Show(obj);

            // The open effect plays only for the concrete InventoryCell type; SetNew is then
            // called with callbacks off, so OnChange listeners are not notified.
            if(obj && obj.isNewItem && InventoryCell is InventoryCell)
            {
                (InventoryCell as InventoryCell).ShowItemOpenEffect();

                obj.SetNew(true, false);
            }
        }
    }

    public void SetInventoryCell(AbstractInventoryCell cell)
    {
        m_inventoryCell = cell;
    }

    public void ReleaseInventoryCell()
    {
        m_inventoryCell = null;
    }

    public void Unselect()
    {
        if (InventoryCell)
        {
            InventoryCell.Unselect();
        }
    }

    public void Remove()
    {
        // Only the slot's reference is cleared; the object's SlotIndex keeps its old value.
        Data = null;

        if (InventoryCell)
        {
            InventoryCell.Remove();
        }
    }

    public void RefreshCell()
    {
        if (InventoryCell)
        {
            InventoryCell.Refresh();
        }
    }
}

/*
 * Base for anything stored in an inventory slot: a type tag, a key, a table entity, a count with a
 * maximum, and the slot index it sits in. Two events let views follow it. OnChange fires when
 * SetNew runs with callbacks on, and ChangeCount fires with the new total after Add or an explicit
 * EventChangeCount. The capacity helpers compare count with MaxCount, which subclasses fill in.
 */
using UnityEngine;

public class InventoryObject : Nullable{
    protected bool _isNewItem = false;
    protected bool _isSwap = false;

    public enum Type
    {
        Dragon,
        Item,
        Spirit,
        None,
    };

    public Type type = Type.None;
    protected int _key = -1;
    public int count { get; protected set; }
    public int MaxCount { get; protected set; }
    public int SlotIndex { get; set; }

    protected InventoryEntity m_data = null;

    public InventoryObject()
    {
    }

    public InventoryObject(Type type, InventoryEntity data, int count)
    {
        this.type = type;
        this.m_data = data;
        this.count = count;
    }

    public bool isNewItem { get { return _isNewItem; } }
    public bool isSwap
    {
        get { return _isSwap; }
        set { _isSwap = value; }
    }
    public int Key { get { return _key; } }

    public InventoryEntity Data { get { return m_data; } }
    public ItemData ItemData { get { return null != m_data ? m_data as ItemData : null; } }
    public UnitData UnitData { get { return null != m_data ? m_data as UnitData : null; } }
    public SpiritData SpiritData { get { return null != m_data ? m_data as SpiritData : null; } }

    /// <summary>
    /// Maps the strings item, dragon and soul to their types; any other string gives None, and a
    /// null string throws because Equals is called on it.
    /// </summary>
    public static Type ParseType(string s)
    {
        if (s.Equals("item"))
        {
            return Type.Item;
        }
        else if (s.Equals("dragon"))
        {
            return Type.Dragon;
        }
        else if (s.Equals("soul"))
        {
            return Type.Spirit;
        }

        return Type.None;
    }

    public static int MAX_DRAGON_COUNT = 1;
    public static int MAX_ITEM_COUNT = 999;

    public bool isMaxCount
    {
        get
        {
            // With MaxCount left at 0, as both constructors here leave it, any non-negative count
            // reads as full.
            return MaxCount <= count;
        }
    }

    public int GetEmptyCount()
    {
        // Free room left in a stack: MaxCount 999 with count 990 gives 9, and a count at or above
        // the maximum gives 0.
        return isMaxCount ? 0 : (MaxCount - count);
    }

    public event System.Action OnChange;

    public void SetNew(bool b, bool isCallback = true)
    {
        _isNewItem = b;

        if (isCallback && null != OnChange)
        {
            OnChange.Invoke();
        }
    }

    public delegate void ChangeCountDelegate(int count);


    public event ChangeCountDelegate ChangeCount;

    public void Add(int count)
    {
        // The sum is not clamped to MaxCount, and a negative argument lowers the count; listeners
        // always receive the new total.
        this.count += count;
        EventChangeCount(this.count);
    }

    public void EventChangeCount(int count)
    {
        if(null != ChangeCount)
        {
            ChangeCount(count);
        }
    }
}

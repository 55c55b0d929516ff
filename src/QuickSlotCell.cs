/*
 * Binds an inventory item to a quick slot. Show first detaches the previous item by removing the
 * use callback and setting its slot index to -1. For Item-type data it then shows the item through
 * the base cell, records this slot's Index on it and subscribes useAnimation to its use callback.
 * useAnimation plays a sound, the cool-time display and an alpha pulse. Remove undoes the binding,
 * and clicks reach QuickSlotUI only while the slot is unlocked.
 */
using UnityEngine;

public class QuickSlotCell : AbstractInventoryCell {

    public GameObject m_useFrameObject;
    public GameObject m_selectFrameObject;

    public GameObject m_releaseObject;
    
    public TweenAlpha m_useTweenAlpha;

    public CoolTimeUI m_coolTimeUI;
    
    InventoryObject m_preData;
    public override void Show(InventoryObject data)
    {
        // Unsubscribing the old item stops it from triggering this slot's animation after the slot
        // shows something else.
        if (m_preData)
        {
            Item preItem = m_preData as Item;
            if (preItem)
            {
                preItem.UseCallback -= useAnimation;
                preItem.SetQuickSlotIndex(-1);
            }
        }
        m_preData = data;
        if(data == null)
        {
            _setLayout();
            return ;
        }


        // Data of a type other than Item is still stored in m_preData, but it is not shown.
        if (data && data.type == InventoryObject.Type.Item)
        {
            base.Show(data);


            Item item = data as Item;
            if (item)
            {
                item.SetQuickSlotIndex(Index);
                item.UseCallback += useAnimation;
            }
        }
    }
    
    protected override void _setLayout() {
        base._setLayout();
        if (m_countLabel) {
            // The count is shown only for consumable items that can stack above 1.
            m_countLabel.cachedGameObject.SetActive(m_data.Item && m_data.Item.ItemData.Consumable && m_data.Item.MaxCount > 1);
        }
    }
    
    public void SetIndex(int index)
    {
        this.Index = index;
    }
    
    public override void Select()
    {
        if (m_selectFrameObject)
            m_selectFrameObject.SetActive(true);
        if(m_releaseObject)
            m_releaseObject.SetActive(Data.Data);
    }
    
    public override void Unselect()
    {
        if (m_selectFrameObject)
            m_selectFrameObject.SetActive(false);
        if (m_releaseObject)
            m_releaseObject.SetActive(false);
    }

    public override void Remove()
    {
        if (Data.Item)
        {
            Data.Item.UseCallback -= useAnimation;
            Data.Item.SetQuickSlotIndex(-1);
            Data.Data = null;
        }
        _setLayout();
    }

    void useAnimation() {

        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.item_use.ToString());
        
        if (m_data.Item) {
            ItemData itemData = m_data.Item.ItemData;
            if (itemData && itemData.Delay > 0 && m_coolTimeUI) {
                m_coolTimeUI.Play(itemData.Delay);
            }
            if(m_useTweenAlpha) {
                m_useTweenAlpha.PlayForward();
                // The trailing true adds the handler as one-shot in NGUI, so each use adds exactly
                // one reverse playback.
                EventDelegate.Add(m_useTweenAlpha.onFinished, delegate () {
                    m_useTweenAlpha.PlayReverse();
                }, true);
            }
        }
    }

    public void Lock()
    {
        // Passes true when the item type lies outside the range from SkillUseConsumable to
        // CashSkillUseConsumable inclusive. An empty slot, or one without ItemData, passes false.
        Lock(Data && Data.Item && Data.Item.ItemData && (ItemType.SkillUseConsumable > Data.Item.ItemData.itemType 
            || ItemType.CashSkillUseConsumable < Data.Item.ItemData.itemType));
    }
    
    public override void onClick()
    {
        if(isLock == false)
        {
            base.onClick();
            UI_Singleton<QuickSlotUI>.Instance.onSelectQuickSlotCell(this);
        }
    }
    
    public void onClickRelease()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        UI_Singleton<QuickSlotUI>.Instance.Remove(this);
        UI_Singleton<ToastUI>.Instance.Hide();
    }

    private void Awake()
    {
        // Sets a half-size icon scale for this cell type.
        this.iconScale = new Vector3(0.5f, 0.5f, 1f);
    }

}

/*
 * An inventory item stack, built from a table entry and key, from saved dictionary data, or from a
 * server JSON record. Update refreshes the key, count and new flag from JSON, reloads the table
 * entry when the item id changes, and posts a local chat gain notice when the count rose outside
 * loading. Use checks battle-stage rules, then takes one of two paths. It either posts a use
 * request for server-stored items, reporting gold or cash gained from lucky boxes, or lowers the
 * count locally, syncing, removing the emptied slot and saving. The finished callback gets the
 * item data on success and null otherwise.
 */
using UnityEngine;
using SA.Common.Pattern;
using System.Collections.Generic;

public class Item : InventoryObject
{
    public System.DateTime m_useDateTime = System.DateTime.MinValue;
    public int QuickSlotIndex = -1;

    long preGold; // 액션 전(코인)
    long preCash; // 액션 전(캐시)

  public Item(ItemData data, int key)
  {
      type = Type.Item;
      _key = key;
      m_data = data;
      MaxCount = data.Max;
  }

  public Item(Dictionary<string, object> dict)
  {
      type = Type.Item;

      // Stored numbers are unboxed as long first, because casting a boxed long straight to int
      // would throw.
      _key = (int)(long)dict["Key"];
      count = (int)(long)dict["Count"];
      QuickSlotIndex = (int)(long)dict["QuickSlotIndex"];
      ItemData data = ItemTable.GetData((int)(long)dict["ID"]);
      MaxCount = data.Max;
      m_data = data;
  }

  public Item(JSONObject json)
  {
      Update(json);
  }

  public void Update(JSONObject json)
    {
        bool isNew = false;
        int addCount = json.GetInt("count");

        // Example: held count 3 and JSON count 5 while not loading sets isNew with addCount 2;
        // during loading, or when the count falls, no notice is posted.
        if (DDWWW.Instance.isLoading == false && count < json.GetInt("count"))
        {
            isNew = true;
            addCount -= count;
        }

        type = Type.Item;
        _key = json.GetInt("hasItemId");
        count = json.GetInt("count");

        int itemId = json.GetInt("itemId");

        if (json.Get("new") != null)
        {
            _isNewItem = json.GetBoolean("new");
        }

        ItemData data = null;
        // The table entry is reloaded only when none is held or the id differs, and ChangeCount is
        // raised only in the other branch, with the new count.
        if (!m_data || m_data.id != itemId)
        {
            data = ItemTable.GetData(json.GetInt("itemId"));
            m_data = data;
            if(data)
            {
                MaxCount = data.Max;
            }
        }
        else
        {
            EventChangeCount(count);
        }

        // When the id is unchanged, the held entry supplies the name and colour for the notice.
        if(data == null)
        {
            data = Data as ItemData;
        }

        if(isNew && data)
        {
            UI_Singleton<ChatUI>.Instance.AddLocal(string.Format(LangPack.Get("NoticeSelfGain"), data.ChatColor, Data.name, addCount));
        }
    }

    public void SetQuickSlotIndex(int index)
    {
        QuickSlotIndex = index;
    }

    public bool isEquipQuickSlot()
    {
        return false;
    }

    public event System.Action UseCallback;

    public void Use(int v, System.Action<ItemData> finishedcallback = null)
    {
        // Capture items are refused silently unless the battle stage exists and its capture status
        // is Ready.
        if (null != ItemData && ItemData.itemType == ItemType.Capture && Lorneren.BattleStage.HasInstance && Lorneren.BattleStage.Instance.captureStatus != CaptureDragon.CaptureStatus.Ready)
        {
            return;
        }

        // When the stack holds fewer than v, the finished callback receives null.
        if (count >= v)
        {
            if(false == Lorneren.BattleStage.Instance.CheckItemUse(ItemData))
            {
                return;
            }
            
            // UseCallback fires before the request or the local decrement, so its listeners run
            // even if the server later reports failure.
            if (null != UseCallback)
            {
                UseCallback();
            }

            if(Config.isServer && ItemData && ItemData.storageType == global::ItemData.StorageType.Server)
            {
                // Balances are captured before the request so the lucky-box gain can be computed
                // in the response: 1000 gold before and 1250 after reports a gain of 250.
                preGold = Wealth.Instance.Gold;
                preCash = Wealth.Instance.Cash;

                DDUser.Instance.SynchronizationPost(Config.URL_USE_ITEM, new Dictionary<string, object>() { { "hasItemId", Key }, { "count", v } }, (DDWWW.HttpStatus httpStatus, JSONObject data) =>
                {
                    bool inventoryUpdateResult = false;

                    if (data.GetInt("success") == 1)
                    {
                        bool itemUseResult = true;

                        // A response without a result object counts as a successful use.
                        if(data.Get("result") != null)
                        {
                            itemUseResult = data.GetJSONObject("result").GetBoolean("isSuccess");
                        }

                        Lorneren.BattleStage.Instance.ItemUse(ItemData, itemUseResult);

                        if(DDWWW.Instance.isLoading == false)
                        {
                            if(ItemData && ItemData.itemType == ItemType.LuckyBox)
                            {
                                long addGold = Wealth.Instance.Gold - preGold;
                                long addCash = Wealth.Instance.Cash - preCash;

                                if(0 < addGold)
                                {
                                    UI_Singleton<ChatUI>.Instance.AddLocal(string.Format(LangPack.Get("NoticeSelfGain"), "78e5ff", LangPack.Get("Gold"), addGold));
                                }

                                if(0 < addCash)
                                {
                                    UI_Singleton<ChatUI>.Instance.AddLocal(string.Format(LangPack.Get("NoticeSelfGain"), "78e5ff", LangPack.Get("Dia"), addCash));
                                }
                            }
                        }
                    }

                    if (null != finishedcallback)
                    {
                        // Runs on every response, passing null when success is not 1.
                        finishedcallback(data.GetInt("success") == 1 ? ItemData : null);
                    }
                });
            }
            else
            {
                // On the local path, the battle stage is always told the use succeeded, and the
                // count drops by v straight away.
                Lorneren.BattleStage.Instance.ItemUse(ItemData, true);

                count -= v;
                EventChangeCount(count);
                
                // For an emptied stack, the swap sync runs first, then the item sync, and the slot
                // is removed only if both succeed; the save below runs at once without waiting for
                // them.
                if (0 >= count)
                {
                    DDUser.Instance.SynchronizationSwap(delegate(bool success)
                    {
                        if (success)
                        {
                            DDUser.Instance.SynchronizationItem(delegate(bool itemSuccess)
                            {
                                if(itemSuccess)
                                {
                                    DDUser.Instance.RemoveInventoryCell(this);
                                }
                            }
                            );
                        }
                    }
                    );
                }

                DDUser.Instance.SaveInventoryDatas();

                if (null != finishedcallback)
                {
                    finishedcallback(ItemData);
                }
            }
        }
        else
        {
            if (null != finishedcallback)
            {
                finishedcallback(null);
            }
        }
    }

  /// <summary>
  /// Writes the same keys that the dictionary constructor reads: Key, ID, Count and QuickSlotIndex.
  /// </summary>
  public Dictionary<string, object> getSaveData()
  {
      Dictionary<string, object> dic = new Dictionary<string, object>();

      dic.Add("Key", Key);
      dic.Add("ID", Data.id);
      dic.Add("Count", count);
      dic.Add("QuickSlotIndex", QuickSlotIndex);

      return dic;
  }
}

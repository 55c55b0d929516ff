using System;
using System.Collections.Generic;
using System.Linq;
using Lorneren;
using UnityEngine;
using Xunit;

// The inventory, team placement and the dragon/item popups, tapped as the player would, against the server stand-in.
// The battle is paused while a test runs, so stage rewards don't move the wealth the test checks.
[Collection("game")]
public class InventoryTests : IDisposable
{
    static bool s_started;

    public InventoryTests(GameSession game)
    {
        game.EnterGame();
        if (!s_started)
        {
            // The attendance popup opens a moment after the game starts.
            EngineHost.RunFor(5);
            s_started = true;
        }
        PopupUI.HideAllPopup();
        BattleStage.Instance.isPause = true;
        Settle();
    }

    public void Dispose()
    {
        PopupUI.HideAllPopup();
        BattleStage.Instance.isPause = false;
    }

    static void Wait(Func<bool> cond, string what, float seconds = 20)
    {
        Assert.True(EngineHost.RunUntil(cond, seconds), what);
    }

    // Lets the requests in flight land (the busy indicator is gone and nothing is queued).
    static void Settle()
    {
        EngineHost.RunFor(0.3f);
        Wait(() => DDWWW.Instance.PostQueueCount == 0 && !PopupUI.popupStack.Any(p => p is CommonIndicatorPopup), "requests never settled");
        EngineHost.RunFor(0.3f);
    }

    static T Open<T>() where T : PopupUI
    {
        Wait(() => PopupUI.popupStack.OfType<T>().Any(), "no " + typeof(T).Name);
        EngineHost.RunFor(0.2f);
        return PopupUI.popupStack.OfType<T>().Last();
    }

    // Takes the starter gift of that kind out of the mailbox (the game's receive request) unless it was taken already.
    static void Gift(MessageTakeType type, int id)
    {
        Message mail = DDUser.Instance.Messages.FirstOrDefault(m => m.takeType == type && m.takeId == id && m.text == "Gift");
        if (mail == null) return;
        bool done = false;
        DDWWW.Instance.Post(Config.URL_MESSAGE_RECEIVE, new Dictionary<string, object> { { "messageId", mail.id } }, (s, d) => { DDUser.Instance.RemoveMessage(mail); done = true; });
        Wait(() => done, "mail never received");
        Settle();
    }

    static Item ItemOf(int id)
    {
        return DDUser.Instance.InventoryDatas.Values.Select(d => d.Item).FirstOrDefault(i => i && i.ItemData.id == id);
    }

    static int Count(int itemId) { return DDUser.Instance.GetInventoryDataCount(InventoryObject.Type.Item, itemId); }

    static List<Unit> Dragons(int id)
    {
        return DDUser.Instance.InventoryDatas.Values.Select(d => d.Unit).Where(u => u && u.Data.id == id).ToList();
    }

    static InventoryCell CellOf(InventoryObject obj)
    {
        return DDUser.Instance.InventoryDatas.Values.First(d => d.Data == obj).InventoryCell as InventoryCell;
    }

    // Selects the slot in the inventory grid and opens its detail popup from the action menu.
    static T Detail<T>(InventoryObject obj) where T : PopupUI
    {
        InventoryCell cell = CellOf(obj);
        if (UI_Singleton<InventoryUI>.Instance.SelectInventoryData != cell.Data) cell.onClick();
        UI_Singleton<InventoryUI>.Instance.onClickDetail();
        return Open<T>();
    }

    static string Chat { get { return UI_Singleton<ChatUI>.Instance.m_logLabel.text; } }

    static int Notices(string line) { return Chat.Split('\n').Count(l => l == line); }

    // Select an item, read its detail, "use all" spends the stack through the server.
    [Fact]
    public void InventoryCellSelectDetailAndUseAll()
    {
        Gift(MessageTakeType.item, 302);
        Item box = ItemOf(302);
        InventoryCell cell = CellOf(box);
        cell.onClick();
        Assert.Same(cell.Data, UI_Singleton<InventoryUI>.Instance.SelectInventoryData);
        Assert.True(cell.m_selectObject.activeSelf);
        Assert.Equal(LangPack.Get("Using"), cell.m_useLabel.text);

        long wealth = Wealth.Instance.Gold + Wealth.Instance.Cash;
        int count = box.count;
        ItemDetailInfoPopup popup = Detail<ItemDetailInfoPopup>(box);
        Assert.Equal(box.ItemData.name, popup.m_itemNameLabel.text);
        Assert.Equal(count.ToString(), popup.m_holdCountLabel.text);
        Assert.True(popup.m_allUseObject.activeSelf);
        popup.onClickAllUse();
        Wait(() => !popup, "the detail popup stayed open");
        Settle();
        Assert.Equal(0, Count(302));
        Assert.True(Wealth.Instance.Gold + Wealth.Instance.Cash > wealth);

        // A second tap on the selected slot releases it.
        Unit dragon = DDUser.Instance.InventoryDatas.Values.Select(d => d.Unit).First(u => u);
        CellOf(dragon).onClick();
        CellOf(dragon).onClick();
        Assert.Null(UI_Singleton<InventoryUI>.Instance.SelectInventoryData);
    }

    // Buying slots costs diamonds and adds a row; moved or sorted slots reach the server before the next guarded request.
    [Fact]
    public void InventorySlotPurchaseAndSwapSync()
    {
        int slots = DDUser.Instance.InventoryCount;
        long cash = Wealth.Instance.Cash;
        int price = DDUser.Instance.InventorySlotInfo.EnchantPrice;
        UI_Singleton<InventoryUI>.Instance.onClickBuySlot();
        Settle();
        Assert.Equal(slots + InventoryUI.DEFAULT_COL, DDUser.Instance.InventoryCount);
        Assert.Equal(cash - price, Wealth.Instance.Cash);
        Assert.True(DDUser.Instance.GetInventoryData(DDUser.Instance.InventoryCount));

        InventoryData from = DDUser.Instance.InventoryDatas.Values.First(d => d.Item);
        InventoryData to = DDUser.Instance.InventoryDatas.Values.Last(d => !d.Data && d.Index <= DDUser.Instance.InventoryCount);
        Item item = from.Item;
        (from.InventoryCell as InventoryCell).onClick();
        (to.InventoryCell as InventoryCell).onClick();
        Assert.Same(item, to.Item);
        Assert.False(from.Data);

        // Any guarded request syncs the move first; the server's inventory then has the item in the new slot.
        Assert.Equal(to.Index, ServerSlots()["item" + item.Key]);

        // Sorting packs the slots from the first one on; the server follows again.
        UI_Singleton<InventoryUI>.Instance.onClickSort();
        List<InventoryData> held = DDUser.Instance.InventoryDatas.Values.Where(d => d.Data).ToList();
        Assert.Equal(Enumerable.Range(1, held.Count), held.Select(d => d.Index).OrderBy(i => i));
        Dictionary<string, int> server = ServerSlots();
        Assert.All(held, d => Assert.Equal(d.Index, server[(d.Unit ? "dragon" : d.Item ? "item" : "soul") + d.Data.Key]));
    }

    // Sends a guarded request (which syncs moved slots first), then reads the server's slot of each inventory entry.
    static Dictionary<string, int> ServerSlots()
    {
        bool done = false;
        DDUser.Instance.SynchronizationPost(Config.URL_WEALTH, null, (s, d) => done = true);
        Wait(() => done, "the guarded request never ran");
        JSONObject inventory = null;
        DDWWW.Instance.GetInventoryData((s, d) => inventory = d);
        Wait(() => inventory != null, "no inventory");
        Settle();
        return inventory.GetJSONObject("result").GetJSONList("inventorys").ToDictionary(
            j => j.GetString("type") + j.GetInt(j.GetString("type") == "dragon" ? "hasDragonId" : j.GetString("type") == "item" ? "hasItemId" : "hasSoulId"),
            j => j.GetInt("inventorySlotIndex"));
    }

    // The placement popup places a held dragon in a slot, releases it, switches presets, and shows a slot's dragon.
    [Fact]
    public void TeamPlacementPlaceReleaseAndPresets()
    {
        Gift(MessageTakeType.dragon, 101);
        Unit dragon = Dragons(101).First(u => !DDUser.Instance.isDispositionDragon(u));
        UI_Singleton<GameLayer>.Instance.onClickDragonDispositionPopup();
        DragonDispositionPopup popup = Open<DragonDispositionPopup>();
        int placed = DDUser.Instance.GetDispositionDragonCount();
        popup.GetComponentsInChildren<DragonDispositionCell>().First(c => !c.Dragon).onClick();
        popup.GetComponentsInChildren<DragonDispositionHoldCell>().First(c => c.Data != null && c.Data.Unit == dragon).onClick();
        popup.onClickDisposition();
        Settle();
        Assert.True(DDUser.Instance.isDispositionDragon(dragon));
        Assert.Equal(placed + 1, DDUser.Instance.GetDispositionDragonCount());
        Assert.Equal(string.Format(LangPack.Get("RamainSlot"), DDUser.MAX_DISPOSITION_DRAGON_SLOT - placed - 1, DDUser.MAX_DISPOSITION_DRAGON_SLOT), popup.m_remainSlotLabel.text);

        DragonDispositionCell slot = popup.GetComponentsInChildren<DragonDispositionCell>().First(c => c.Dragon == dragon);
        slot.onClickInfo();
        DragonSimpleInfoPopup info = Open<DragonSimpleInfoPopup>();
        Assert.Equal(dragon.UnitData.name, info.m_dragonInfoUI.m_nameLabel.text);
        info.OnClickCancel();
        slot.onClick();
        popup.onClickRelease();
        Settle();
        Assert.False(DDUser.Instance.isDispositionDragon(dragon));

        // Preset 2 starts empty; back on preset 1 the team is as it was.
        int quick = DDUser.Instance.DragonSlotQuickNumber;
        popup.m_slotMenu.OnChange(quick % 2);
        Settle();
        Assert.Equal(quick % 2 + 1, DDUser.Instance.DragonSlotQuickNumber);
        Assert.Equal(0, DDUser.Instance.GetDispositionDragonCount());
        popup.m_slotMenu.OnChange(quick - 1);
        Settle();
        Assert.Equal(placed, DDUser.Instance.GetDispositionDragonCount());
        PopupUI.HideAllPopup();
    }

    // The inventory's use button places a dragon that isn't on the team and releases one that is.
    [Fact]
    public void InventoryUsePlacesAndReleasesDragon()
    {
        Gift(MessageTakeType.dragon, 101);
        Unit dragon = Dragons(101).First(u => !DDUser.Instance.isDispositionDragon(u));
        InventoryCell cell = CellOf(dragon);
        cell.onClick();
        Assert.Equal(LangPack.Get("BattleDisposition"), cell.m_useLabel.text);
        cell.onClickUse();
        Settle();
        Assert.True(DDUser.Instance.isDispositionDragon(dragon));
        Assert.True(cell.m_equipObject.activeSelf);
        cell.onClickUse();
        Settle();
        Assert.False(DDUser.Instance.isDispositionDragon(dragon));
    }

    // The dragon detail shows the dragon and its buttons follow its state; each opens its popup.
    [Fact]
    public void DragonDetailShowsDragonAndOpensItsPopups()
    {
        Gift(MessageTakeType.dragon, 101);
        Unit dragon = Dragons(101).First();
        DragonDetailInfoPopup popup = Detail<DragonDetailInfoPopup>(dragon);
        Assert.Equal(dragon.UnitData.name, popup.m_dragonInfoUI.m_nameLabel.text);
        Assert.Equal("+" + dragon.enchant, popup.m_dragonInfoUI.m_enchantLabel.text);
        Assert.Equal(4 <= dragon.enchant, popup.m_combineButton.Enabled);
        Assert.Equal(DDUser.Instance.isDispositionDragon(dragon), popup.m_equipObject.activeSelf);
        popup.onClickEnchant();
        Open<DragonEnchantPopup>().OnClickCancel();
        popup.onClickDispostion();
        Assert.Same(dragon, Open<DragonDispositionPopup>().SelectHoldDragonData.Unit);
        PopupUI.popupStack.Last().OnClickCancel();
        popup.onClickRevival();
        Assert.False(PopupUI.popupStack.OfType<RevivalPopup>().Any());
        PopupUI.HideAllPopup();
    }

    // Each enchant spends gold and scrolls and the dragon's level follows the server's roll; a fail pays egg pieces;
    // when gold or scrolls run short the tap offers the shop instead and spends nothing.
    [Fact]
    public void DragonEnchantUntilScrollsRunOut()
    {
        Unit dragon = DDUser.Instance.DispositionDragons.Values.First();
        CellOf(dragon).onClick();
        CellOf(dragon).onClickEnchant();
        DragonEnchantPopup popup = Open<DragonEnchantPopup>();
        long gold = 0;
        int scrolls = 0;
        for (int tries = 0; tries < 20 && !PopupUI.popupStack.OfType<CommonConfirmPopup>().Any(); tries++)
        {
            int enchant = dragon.enchant;
            gold = Wealth.Instance.Gold;
            scrolls = DDUser.Instance.GetInventoryDataCount(InventoryObject.Type.Item, ItemType.Enchant);
            int pieces = Count(Config.ITEM_ID_EGG_PIECE);
            DragonEnchantData row = DragonEnchantTable.GetData(enchant + 1, dragon.UnitData.enchantType);
            popup.onClickEnchant();
            if (PopupUI.popupStack.OfType<CommonConfirmPopup>().Any())
            {
                break;
            }
            Wait(() => dragon.enchant != enchant || Count(Config.ITEM_ID_EGG_PIECE) != pieces, "no enchant result");
            Assert.Equal(gold - row.Price, Wealth.Instance.Gold);
            Assert.Equal(scrolls - row.EnchantScroll, DDUser.Instance.GetInventoryDataCount(InventoryObject.Type.Item, ItemType.Enchant));
            if (dragon.enchant == enchant + 1)
            {
                string notice = string.Format(LangPack.Get("NoticeSelfEnchantSuccess"), dragon.UnitData.ChatColor, dragon.UnitData.name, enchant + 1);
                Wait(() => Chat.Contains(notice), "no success notice");
            }
            else
            {
                Assert.Equal(enchant, dragon.enchant);
                Assert.Equal(pieces + enchant + 1, Count(Config.ITEM_ID_EGG_PIECE));
                Assert.Equal(LangPack.Get("EnchantFailReward"), Open<CommonMessagePopup>().m_title.text);
            }
            EngineHost.RunFor(2);
            Assert.Equal(string.Format("{0}", DragonEnchantTable.GetData(dragon.enchant + 1, dragon.UnitData.enchantType).Price), popup.m_priceLabel.text);
        }
        CommonConfirmPopup prompt = Open<CommonConfirmPopup>();
        Assert.Contains(prompt.m_descLabel.text, new[] { LangPack.Get("LackGoldDesc"), LangPack.Get("LackItemDesc") });
        prompt.OnClickCancel();
        Settle();
        Assert.Equal(gold, Wealth.Instance.Gold);
        Assert.Equal(scrolls, DDUser.Instance.GetInventoryDataCount(InventoryObject.Type.Item, ItemType.Enchant));
        PopupUI.HideAllPopup();
    }

    // The watched ad grants a rate-up ticket, shown as a bonus on the success rate (unless inside its cool time).
    [Fact]
    public void DragonEnchantAdBonus()
    {
        Gift(MessageTakeType.dragon, 101);
        Unit dragon = Dragons(101).OrderByDescending(u => u.enchant).First();
        Detail<DragonDetailInfoPopup>(dragon).onClickEnchant();
        DragonEnchantPopup popup = Open<DragonEnchantPopup>();
        Assert.True(popup.m_adOnObject.activeSelf);
        // An earlier test's view inside the ad's cool time (minutes) has the server refuse this one: no ticket, no bonus.
        var ad = DDUser.Instance.GetAdvertisement(Config.ADVERTISEMENT_DRAGON_ENCHANT_ID);
        bool refused = ad && Timef.time < ad.lastViewDate.AddMinutes(AdvertisementTable.GetData(ad.id).CoolTime);
        popup.onClickEnchantAd();
        Wait(() => refused ? GameSession.Top is CommonMessagePopup : 0 < Wealth.Instance.enchantRateUpTicket, "no rate-up ticket");
        Settle();
        Assert.Equal(!refused, popup.m_adOffObject.activeSelf);
        Assert.Equal(!refused, popup.m_enchantRateLabel.text.Contains("+ " + AdvertisementTable.GetData(Config.ADVERTISEMENT_DRAGON_ENCHANT_ID).RewardId[0] + "%"));
        PopupUI.HideAllPopup();
    }

    // Ascension consumes an enchanted dragon for the egg pieces the popup announces.
    [Fact]
    public void DragonAscensionGivesEggPieces()
    {
        Gift(MessageTakeType.dragon, 101);
        Unit dragon = Dragons(101).Last(u => 0 < u.enchant);
        DragonDetailInfoPopup detail = Detail<DragonDetailInfoPopup>(dragon);
        Assert.True(detail.m_ascensionButton.Enabled);
        detail.onClickAscension();
        DragonAscensionPopup popup = Open<DragonAscensionPopup>();
        int gain = dragon.enchant * dragon.UnitData.grade * 10;
        Assert.Equal("+ " + gain, popup.m_enchantCountLabel.text);
        int pieces = Count(Config.ITEM_ID_EGG_PIECE);
        popup.onClickAscension();
        Wait(() => !popup && !detail, "the popups stayed open");
        Settle();
        Assert.Equal(pieces + gain, Count(Config.ITEM_ID_EGG_PIECE));
        Assert.DoesNotContain(dragon, Dragons(101));
    }

    // Fusion takes a second +4 copy, gold and element stones, and the detail popup shows the stronger dragon.
    [Fact]
    public void DragonFusionWithSecondCopy()
    {
        Gift(MessageTakeType.dragon, 101);
        Gift(MessageTakeType.item, 111);
        List<Unit> copies = Dragons(101).Where(u => 4 <= u.enchant).OrderByDescending(u => u.enchant).ToList();
        Unit main = copies[0], material = copies.Last(u => u != main && !DDUser.Instance.isAllDispositionDragon(u));
        DragonDetailInfoPopup detail = Detail<DragonDetailInfoPopup>(main);
        Assert.True(detail.m_combineButton.Enabled);
        detail.onClickCombine();
        DragonCombinePopup popup = Open<DragonCombinePopup>();
        int steps = main.enchant - 3, enchant = main.enchant, stones = Count(111);
        long gold = Wealth.Instance.Gold;
        popup.m_switchScrollView.m_cells.First(c => c.Unit == material).onClick();
        popup.onClickCombine();
        Wait(() => !Dragons(101).Contains(material), "the material dragon is still there");
        EngineHost.RunFor(3);
        Settle();
        Assert.Equal(gold - DragonCombinePopup.DEFAULT_PRICE * steps, Wealth.Instance.Gold);
        Assert.Equal(stones - steps * main.UnitData.grade, Count(111));
        Assert.Equal(enchant + 1, main.enchant);
        Assert.Equal("+" + main.enchant, detail.m_dragonInfoUI.m_enchantLabel.text);
        PopupUI.HideAllPopup();
    }

    // A zimon dragon's stat rises with crystals; without enough crystals the tap offers the shop and sends nothing.
    [Fact]
    public void ZimonStatUpgradeWithCrystals()
    {
        Gift(MessageTakeType.dragon, 106);
        Gift(MessageTakeType.item, 601);
        Unit zimon = Dragons(106).First();
        DragonDetailInfoPopup detail = Detail<DragonDetailInfoPopup>(zimon);
        Assert.False(detail.m_ascensionButton.Enabled);
        Assert.False(detail.m_combineButton.Enabled);
        ZimonStatCell cell = detail.m_dragonInfoUI.m_zimonStatCells.First(c => c.dragonStatus == DragonStatus.Accuracy);
        Assert.True(cell.gameObject.activeSelf);
        int level = zimon.AccuracyLevel, crystals = Count(601);
        ZimonUpgradeData next = ZimonUpgradeTable.GetDataWithLevel(level + 1);
        Assert.Equal(string.Format("[21ff31]{0}[-]/{1}", crystals, next.MaterialValue), cell.m_materialValueLabel.text);
        float accuracy = zimon.Accuracy;
        cell.onClickPlus();
        Wait(() => zimon.AccuracyLevel == level + 1, "the level never rose");
        Settle();
        Assert.Equal(crystals - next.MaterialValue, Count(601));
        Assert.Equal(string.Format("{0}", next.Value), cell.m_valueLabel.text);
        Assert.True(zimon.Accuracy > accuracy);

        cell.onClickPlus();
        Assert.Equal(LangPack.Get("LackItemDesc"), Open<CommonConfirmPopup>().m_descLabel.text);
        Assert.Equal(level + 1, zimon.AccuracyLevel);
        PopupUI.HideAllPopup();
    }

    // A recipe item opens the craft popup from the inventory's use button and produces its dragon.
    [Fact]
    public void DragonCraftFromRecipe()
    {
        Gift(MessageTakeType.item, 501);
        Gift(MessageTakeType.item, 1001);
        Gift(MessageTakeType.item, 111);
        Item recipe = ItemOf(501);
        InventoryCell cell = CellOf(recipe);
        cell.onClick();
        Assert.Equal(LangPack.Get("Produce"), cell.m_useLabel.text);
        cell.onClickUse();
        DragonCraftPopup popup = Open<DragonCraftPopup>();
        RecipeData data = RecipeTable.GetData(recipe.ItemData.RecipeID);
        Assert.Equal(DragonTable.GetData(data.takeId).name, popup.m_dragonNameLabel.text);
        int dragons = Dragons(data.takeId).Count, pieces = Count(data.materialId[1]);
        long gold = Wealth.Instance.Gold;
        popup.onClickProduce();
        Wait(() => Dragons(data.takeId).Count == dragons + 1, "no dragon was made");
        Settle();
        Assert.Equal(gold - data.price, Wealth.Instance.Gold);
        Assert.Equal(pieces - data.materialNumber[1], Count(data.materialId[1]));
        Assert.Equal(0, Count(501));
        PopupUI.HideAllPopup();
    }

    // Combining spends the material and gold (or an ad view instead of gold); the result shows and goes to chat.
    [Fact]
    public void ItemCombineWithGoldAndWithAd()
    {
        Gift(MessageTakeType.item, 401);
        Gift(MessageTakeType.gold, 0);
        Item charm = ItemOf(401);
        InventoryCell cell = CellOf(charm);
        cell.onClick();
        Assert.Equal(LangPack.Get("Combine"), cell.m_useLabel.text);
        cell.onClickUse();
        ItemCombinePopup popup = Open<ItemCombinePopup>();
        ItemData result = ItemTable.GetData(charm.ItemData.CombinePossibleItem);
        Assert.Equal(string.Format("{0}", result.CombinePrice), popup.m_priceLabel.text);
        Assert.True(popup.m_adObject.activeSelf);
        string won = string.Format(LangPack.Get("NoticeSelfCombineSuccess"), result.ChatColor, result.name);
        string lost = string.Format(LangPack.Get("NoticeSelfCombineFail"), result.ChatColor, result.name);
        for (int ad = 0; ad < 2; ad++)
        {
            int held = Count(401), made = Count(result.id), wins = Notices(won), notices = wins + Notices(lost);
            long gold = Wealth.Instance.Gold;
            if (ad == 0) popup.onClickCombine(); else popup.onClickAdCombine();
            Wait(() => Notices(won) + Notices(lost) > notices, "no combine result");
            Settle();
            Assert.Equal(held - result.CombineMaterialCount, Count(401));
            Assert.Equal(ad == 0 ? gold - result.CombinePrice : gold, Wealth.Instance.Gold);
            Assert.Equal(Notices(won) > wins ? made + 1 : made, Count(result.id));
            Assert.Equal(result.name, popup.m_resultNameLabel.text);
        }
        Assert.Equal(1, DDUser.Instance.GetAdvertisement(Config.ADVERTISEMENT_ITEM_COMBINE_ID).viewCount);
        PopupUI.HideAllPopup();
    }

    // Release a quick slot, equip an item by tapping the slot then the item; in battle a hurt dragon drinks the
    // slotted potion by itself, and the potion then cools down.
    [Fact]
    public void QuickSlotsEquipReleaseAndUseInBattle()
    {
        QuickSlotUI slots = UI_Singleton<QuickSlotUI>.Instance;
        InventoryData first = DDUser.Instance.GetQuickSlotData(0);
        Item potion = first.Item ?? ItemOf(201);
        if (first.Item)
        {
            slots.GetQuickSlotCell(0).onClickRelease();
            Settle();
            Assert.False(DDUser.Instance.GetQuickSlotData(0).Data);
        }
        QuickSlotCell cell = slots.GetQuickSlotCell(0);
        cell.onClick();
        Assert.Same(cell, slots.SelectQuickSlotCell);
        CellOf(potion).onClick();
        Settle();
        Assert.Same(potion, DDUser.Instance.GetQuickSlotData(0).Item);
        Assert.Equal(potion.ItemData, slots.currentUsePotion);
        Assert.True(CellOf(potion).m_equipObject.activeSelf);

        BattleStage.Instance.isPause = false;
        int count = potion.count;
        Unit dragon = DDUser.Instance.DispositionDragons.Values.First(u => u.lifeStatus == Unit.LifeStatus.alive);
        dragon.CurrentHP = dragon.HP * 0.4f;
        Wait(() => potion.count < count, "the potion was never drunk", 80);
        ItemData used = null;
        bool answered = false;
        slots.Use(ItemType.HpPotion, 1, -1, Elemental.None, d => { used = d; answered = true; });
        Assert.True(answered);
        Assert.Null(used);
    }

    // A dragon that dies is marked dead on its team slot and waits for the revive timer; from its detail the revival
    // popup revives it with a scroll, or once with gold; a timer revival before its time is refused.
    [Fact]
    public void DragonDeathAndRevival()
    {
        Gift(MessageTakeType.item, 102);
        Gift(MessageTakeType.gold, 0);
        Unit dragon = DDUser.Instance.DispositionDragons.Values.First(u => u.lifeStatus == Unit.LifeStatus.alive);
        dragon.onDeath();
        Wait(() => dragon.ReviveTime > DateTime.MinValue, "no revive time");
        Settle();
        Assert.Equal(Unit.LifeStatus.dead, dragon.lifeStatus);
        Assert.InRange((dragon.ReviveTime - Timef.time).TotalSeconds, Unit.REVIVAL_SEC - 120, Unit.REVIVAL_SEC + 120);
        UI_Singleton<GameLayer>.Instance.onClickDragonDispositionPopup();
        Assert.True(Open<DragonDispositionPopup>().GetComponentsInChildren<DragonDispositionCell>().First(c => c.Dragon == dragon).m_deathObject.activeSelf);
        PopupUI.HideAllPopup();
        bool? early = null;
        dragon.onRevival(ReviveType.time, ok => early = ok);
        Wait(() => early.HasValue, "no answer");
        Assert.False(early.Value);
        PopupUI.HideAllPopup();

        DragonDetailInfoPopup detail = Detail<DragonDetailInfoPopup>(dragon);
        detail.onClickRevival();
        RevivalPopup popup = Open<RevivalPopup>();
        Assert.True(popup.m_scrollButton.Enabled);
        int scrolls = Count(102);
        popup.onClickScroll();
        Wait(() => dragon.lifeStatus == Unit.LifeStatus.alive && !popup, "not revived");
        Settle();
        Assert.Equal(scrolls - 1, Count(102));
        Assert.Equal(dragon.HP, dragon.CurrentHP);

        dragon.onDeath();
        Wait(() => dragon.lifeStatus == Unit.LifeStatus.dead, "still alive");
        Settle();
        detail.onClickRevival();
        popup = Open<RevivalPopup>();
        Assert.True(popup.m_goldButton.Enabled);
        long gold = Wealth.Instance.Gold;
        popup.onClickGold();
        Wait(() => dragon.lifeStatus == Unit.LifeStatus.alive, "not revived with gold");
        Settle();
        Assert.Equal(gold - RevivalPopup.REVIVAL_GOLD, Wealth.Instance.Gold);
        Assert.False(popup.m_goldButton.Enabled);
        PopupUI.HideAllPopup();
    }

    // The inventory's action menu offers the selected stack for sale; the popup shows the price and "Sell" is paid in gold.
    [Fact]
    public void SellFromActionMenu()
    {
        Gift(MessageTakeType.item, 121);
        Item shards = ItemOf(121);
        CellOf(shards).onClick();
        UI_Singleton<InventoryUI>.Instance.onClickSell();
        SellPopup popup = Open<SellPopup>();
        int price = shards.ItemData.Price * shards.count;
        Assert.Equal(price.ToString(), popup.m_priceLabel.text);
        Assert.Equal(shards.count.ToString(), popup.m_countLabel.text);
        long gold = Wealth.Instance.Gold;
        popup.onClickSell();
        Wait(() => Count(121) == 0, "the stack is still there");
        Settle();
        Assert.Equal(gold + price, Wealth.Instance.Gold);
        Assert.Null(UI_Singleton<InventoryUI>.Instance.SelectInventoryData);
    }
}

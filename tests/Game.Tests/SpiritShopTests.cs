using System;
using System.Collections.Generic;
using System.Linq;
using Lorneren;
using UnityEngine;
using Xunit;

// Spirit summon, level-up and exp feeding, enchant and point feeding, evolution, equipment; recruit; shop and
// in-app purchases; rewarded ads; mail. Wealth comes the player's way: a paid store purchase (set by the billing stand-in's
// test hook), then the shop.
// The auto battle is held still while a test runs, so only the job under test moves wealth and items.
[Collection("game")]
public class SpiritShopTests : IDisposable
{
    public SpiritShopTests(GameSession game)
    {
        game.EnterGame();
        Close();
        BattleStage.Instance.isPause = true;
    }

    public void Dispose()
    {
        BattleStage.Instance.isPause = false;
    }

    static bool Wait(Func<bool> cond, float seconds = 15) { return EngineHost.RunUntil(cond, seconds); }

    // The popup on top once it has had a frame (its Start), as a player's tap would find it.
    static T Popup<T>() where T : PopupUI
    {
        T popup = GameSession.WaitPopup<T>();
        EngineHost.RunFor(0.2f);
        return popup;
    }

    static int SpiritCount { get { return DDUser.Instance.InventoryDatas.Values.Count(d => d.Spirit); } }

    static List<Spirit> Spirits { get { return DDUser.Instance.InventoryDatas.Values.Where(d => d.Spirit).Select(d => d.Spirit).ToList(); } }

    static int ItemCount(ItemType type) { return DDUser.Instance.GetInventoryItemCount(type); }

    static ShopPopup OpenShop(ShopPopup.ShopTabMenu tab)
    {
        if (!(GameSession.Top is ShopPopup)) DDUser.ShowShopPopup(new ShopPopupData(tab));
        ShopPopup shop = Popup<ShopPopup>();
        shop.SetTabMenu(tab);
        return shop;
    }

    static T Cell<T>(ShopPopup shop, int productId) where T : AbstractShopCell
    {
        return shop.GetComponentsInChildren<T>().First(c => c.Data.id == productId);
    }

    // Store purchase of a diamond product: the billing stand-in answers paid only because this test set it.
    static void BuyDiamonds(int productId = 12)
    {
        ShopDiaCell cell = Cell<ShopDiaCell>(OpenShop(ShopPopup.ShopTabMenu.Dia), productId);
        long before = Wealth.Instance.Cash;
        UM_InAppPurchaseManager.TestSetPurchase(cell.Data.inappID, "order-" + Guid.NewGuid());
        cell.onClick();
        Assert.True(Wait(() => Wealth.Instance.Cash > before), "the paid purchase granted nothing");
    }

    // Gold/item tab purchase paid with diamonds, through PurchaseConfirmPopup.
    static void BuyInShop(ShopPopup.ShopTabMenu tab, int productId)
    {
        Cell<ShopGoldCell>(OpenShop(tab), productId).onClick();
        long cash = Wealth.Instance.Cash;
        Popup<PurchaseConfirmPopup>().onClickConfirm();
        Assert.True(Wait(() => Wealth.Instance.Cash < cash), "shop purchase " + productId + " not paid");
        Close();
    }

    // Closes every popup and lets the frame end (their OnDestroy), as before a player's next tap.
    static void Close()
    {
        PopupUI.HideAllPopup();
        EngineHost.RunFor(0.2f);
    }

    static void EnsureCash(long cash)
    {
        while (Wealth.Instance.Cash < cash) BuyDiamonds();
        Close();
    }

    static void EnsureGold(long gold)
    {
        while (Wealth.Instance.Gold < gold)
        {
            EnsureCash(200);
            BuyInShop(ShopPopup.ShopTabMenu.Gold, 2);
        }
    }

    static void EnsureMaterials(int eggs, int stones)
    {
        EnsureItems(ItemType.EggPiece, eggs, 23, 30);
        EnsureItems(ItemType.DivineStone, stones, 24, 50);
    }

    // Room in the inventory: the server drops what doesn't fit, so slots are bought (4 for diamonds) as a player would.
    static void EnsureFreeSlots(int count)
    {
        while (DDUser.Instance.InventoryCount - DDUser.Instance.InventoryDatas.Values.Count(d => d.Data) < count)
        {
            EnsureCash(100);
            int slots = DDUser.Instance.InventoryCount;
            UI_Singleton<InventoryUI>.Instance.onClickBuySlot();
            Assert.True(Wait(() => DDUser.Instance.InventoryCount > slots));
        }
    }

    // Normal summon x10 (grade-1 fire/earth spirits) until `count` spirits are held.
    static void EnsureSpirits(int count)
    {
        while (SpiritCount < count)
        {
            EnsureFreeSlots(10);
            EnsureGold(45000);
            int before = SpiritCount;
            UI_Singleton<GameLayer>.Instance.onClickSpiritGacha();
            var gacha = Popup<SpiritGachaPopup>();
            Assert.True(Program.Tap("Buttons1"));
            Popup<GainSpiritGachaPopup>();
            Assert.True(SpiritCount > before);
            Close();
        }
    }

    static InventoryCell CellOf(Spirit spirit)
    {
        UI_Singleton<InventoryUI>.Instance.Refresh();
        InventoryData data = DDUser.Instance.InventoryDatas.Values.First(d => d.Spirit == spirit);
        InventoryCell cell = UI_Singleton<InventoryUI>.Instance.GetInventoryCell(data);
        if (UI_Singleton<InventoryUI>.Instance.SelectInventoryData != data) cell.onClick();
        return cell;
    }

    static Spirit Held(int key) { return Spirits.FirstOrDefault(s => s.Key == key); }

    // Fresh grade-1 spirits (level 1, +0, not equipped), summoned when fewer than `count` are held.
    static List<Spirit> Fresh(int count)
    {
        Func<List<Spirit>> fresh = () => Spirits.Where(s => s.SpiritData.grade == 1 && s.Level == 1 && s.Enchant == 0 && !DDUser.Instance.IsEquipSpirit(s)).ToList();
        if (fresh().Count < count) EnsureSpirits(SpiritCount + count - fresh().Count);
        return fresh();
    }

    static void EnsureItems(ItemType type, int count, int productId, int price)
    {
        while (ItemCount(type) < count) { EnsureFreeSlots(1); EnsureCash(price); BuyInShop(ShopPopup.ShopTabMenu.Item, productId); }
    }

    // Picks materials in a feeding popup's possessed-spirit list, as the player taps them.
    static void Pick(PopupUI feed, IEnumerable<Spirit> materials)
    {
        foreach (Spirit m in materials)
        {
            feed.GetComponentsInChildren<SpiritCell>().First(c => c.Data && c.Data.Spirit == m).onClick();
        }
    }

    static string Lack(string what) { return string.Format(LangPack.Get("LackDesc"), LangPack.Get(what)); }

    // Premium x10 summon → ready effect → results one by one and all at once; then a summon the
    // diamonds can't pay → shop prompt → diamond tab. Help pages.
    [Fact]
    public void SpiritSummon()
    {
        EnsureFreeSlots(10);
        EnsureCash(900);
        long cash = Wealth.Instance.Cash;
        int before = SpiritCount;
        UI_Singleton<GameLayer>.Instance.onClickSpiritGacha();
        var gacha = Popup<SpiritGachaPopup>();
        Assert.Equal("900", gacha.m_buttons[3].m_valueLabel.text);
        Assert.True(Program.Tap("Buttons3"));
        var gain = Popup<GainSpiritGachaPopup>();
        Assert.Equal(cash - 900, Wealth.Instance.Cash);
        Assert.Equal(before + 10, SpiritCount);
        var names = Spirits.Select(s => s.SpiritData.name).ToList();
        Assert.Contains(gain.m_singleSpiritInfoUI.m_nameLabel.text, names);
        Assert.True(gain.m_singleMenuObject.activeSelf);
        gain.onClickNext();
        Assert.Contains(gain.m_singleSpiritInfoUI.m_nameLabel.text, names);
        gain.onClickViewAll();
        Assert.True(gain.m_multiObject.activeSelf);
        Assert.All(gain.m_multiCells, c => Assert.Contains(c.m_nameLabel.text, names));
        Close();

        while (Wealth.Instance.Cash >= 900) BuyInShop(ShopPopup.ShopTabMenu.Gold, 2);
        UI_Singleton<GameLayer>.Instance.onClickSpiritGacha();
        gacha = Popup<SpiritGachaPopup>();
        gacha.onClickButton(gacha.m_buttons[3]);
        var confirm = Popup<CommonConfirmPopup>();
        Assert.Equal(LangPack.Get("LackDiaDesc"), confirm.m_descLabel.text);
        Assert.Equal(before + 10, SpiritCount);
        confirm.OnClickOK();
        Assert.Equal(ShopPopup.ShopTabMenu.Dia, Popup<ShopPopup>().CurrentTab);
        GameSession.Top.HideUI();

        Popup<SpiritGachaPopup>().onClickInfo();
        var help = Popup<SpiritHelpPopup>();
        help.onClickNext();
        EngineHost.RunFor(1);
        Assert.Equal("soul_tutorial_circle_on", help.m_dotSprits[1].spriteName);
    }

    // Level-up refused while exp points are short (LackDesc), exp fed from two spirits (egg pieces paid),
    // then the level-up takes exp points, egg pieces and gold.
    [Fact]
    public void SpiritLevelUpAndExpFeeding()
    {
        List<Spirit> fresh = Fresh(3);
        Spirit target = fresh[0];
        EnsureMaterials(4, 0);
        EnsureGold(1000);
        CellOf(target).onClickUse();
        var levelUp = Popup<SpiritLevelUpPopup>();
        Assert.Equal("([E33131]0[-]/100)", levelUp.m_pointValueLabel.text);
        levelUp.onClick();
        Assert.Equal(Lack("ExpPoint"), Popup<CommonMessagePopup>().m_label.text);
        GameSession.Top.HideUI();

        levelUp.onClickExpPointPlus();
        var feed = Popup<SpiritExpPointPopup>();
        int eggs = ItemCount(ItemType.EggPiece);
        Pick(feed, fresh.Skip(1).Take(2));
        Assert.Equal(string.Format(LangPack.Get("GiveableExpPoint"), 100), feed.m_gainPointLabel.text);
        feed.m_selectSpiritsUI.m_cells.First(c => c.Data && c.Data.Spirit == fresh[2]).onClick();
        Assert.Equal(string.Format(LangPack.Get("GiveableExpPoint"), 50), feed.m_gainPointLabel.text);
        Pick(feed, new[] { fresh[2] });
        feed.onClickExp();
        Assert.True(Wait(() => target.ExpPoint == 100 && Held(fresh[1].Key) == null && Held(fresh[2].Key) == null));
        Assert.Equal(eggs - 2, ItemCount(ItemType.EggPiece));
        feed.HideUI();

        Assert.True(Wait(() => levelUp.m_pointValueLabel.text == "([21ff31]100[-]/100)"));
        long gold = Wealth.Instance.Gold;
        levelUp.onClick();
        Assert.True(Wait(() => target.Level == 2));
        Assert.Equal(0, target.ExpPoint);
        Assert.Equal(eggs - 4, ItemCount(ItemType.EggPiece));
        Assert.Equal(gold - 1000, Wealth.Instance.Gold);
        Assert.True(Wait(() => levelUp.m_levelUI.m_levelLabel.text.Contains("2"), 5));
    }

    // Enchant points fed from three spirits (a scroll and an egg piece each), the +1 enchant (100% in the
    // table) and its chat line; the ad turns into a rate-up ticket and counts against the daily limit.
    [Fact]
    public void SpiritEnchantAndPointFeeding()
    {
        List<Spirit> fresh = Fresh(4);
        Spirit target = fresh[0];
        EnsureMaterials(6, 0);
        EnsureItems(ItemType.Enchant, 3, 21, 100);
        EnsureGold(1500);
        CellOf(target).onClickEnchant();
        var enchant = Popup<SpiritEnchantPopup>();
        enchant.onClick();
        Assert.Equal(Lack("EnchantPoint"), Popup<CommonMessagePopup>().m_label.text);
        GameSession.Top.HideUI();

        enchant.onClickEnchantPointPlus();
        var feed = Popup<SpiritEnchantPointPopup>();
        int scrolls = ItemCount(ItemType.Enchant);
        Pick(feed, fresh.Skip(1).Take(3));
        feed.onClickEnchant();
        Assert.True(Wait(() => target.EnchantPoint == 27));
        Assert.Equal(scrolls - 3, ItemCount(ItemType.Enchant));
        feed.HideUI();

        // The enchant ad is shared with dragon enchanting: a view under the daily limit and past its cool time gives a rate-up ticket.
        var ad = DDUser.Instance.GetAdvertisement(Config.ADVERTISEMENT_DRAGON_ENCHANT_ID);
        int views = ad ? ad.viewCount : 0, tickets = Wealth.Instance.enchantRateUpTicket;
        AdvertisementData data = AdvertisementTable.GetData(Config.ADVERTISEMENT_DRAGON_ENCHANT_ID);
        int gained = views < data.limitCount && !(ad && Timef.time < ad.lastViewDate.AddMinutes(data.CoolTime)) ? 1 : 0;
        enchant.onClickEnchantAd();
        Assert.True(Wait(() => Wealth.Instance.enchantRateUpTicket == tickets + gained && DDUser.Instance.GetAdvertisement(Config.ADVERTISEMENT_DRAGON_ENCHANT_ID)));
        Assert.Equal(views + gained, DDUser.Instance.GetAdvertisement(Config.ADVERTISEMENT_DRAGON_ENCHANT_ID).viewCount);
        Assert.True(enchant.m_adOffObject.activeSelf);

        enchant.onClick();
        Assert.True(Wait(() => target.Enchant == 1));
        Assert.Equal(7, target.EnchantPoint);
        Assert.Equal(Math.Max(0, tickets + gained - 1), Wealth.Instance.enchantRateUpTicket);
        string line = string.Format(LangPack.Get("NoticeSelfEnchantSuccess"), target.SpiritData.ChatColor, target.SpiritData.name, 1);
        Assert.True(Wait(() => UI_Singleton<ChatUI>.Instance.m_logLabel.text.Contains(line), 5));
    }

    // From the level-up screen's evolve button, an identical spirit plus egg pieces, divine stones and gold
    // turn a grade-1 spirit into the next grade of its element.
    [Fact]
    public void SpiritEvolution()
    {
        var pair = Fresh(2).GroupBy(s => s.id).FirstOrDefault(g => g.Count() > 1);
        if (pair == null)
        {
            EnsureSpirits(SpiritCount + 1);
            pair = Fresh(2).GroupBy(s => s.id).First(g => g.Count() > 1);
        }
        var pairs = pair.Take(2).ToList();
        EnsureMaterials(10, 5);
        EnsureGold(5000);
        CellOf(pairs[0]).onClickUse();
        var levelUp = Popup<SpiritLevelUpPopup>();
        Assert.True(levelUp.m_spiritInfoUI.m_evolveButtonObject.activeSelf);
        // opened short of gold (the rest held back here), the tap offers the gold shop; back from it, gold is counted again
        long held = Wealth.Instance.Gold;
        Wealth.Instance.SetGold(4999);
        levelUp.m_spiritInfoUI.onClickEvolve();
        var evolve = Popup<SpiritEvolvePopup>();
        Assert.Equal("5000", evolve.m_button.m_valueLabel.text);
        evolve.m_switchScrollView.m_cells.First(c => c.gameObject.activeSelf && ((SwitchScrollSpiritCell)c).m_spiritInfoUI.gameObject.activeSelf).onClick();
        evolve.onClick();
        var confirm = Popup<CommonConfirmPopup>();
        Assert.Equal(LangPack.Get("LackGoldDesc"), confirm.m_descLabel.text);
        confirm.OnClickOK();
        Assert.Equal(ShopPopup.ShopTabMenu.Gold, Popup<ShopPopup>().CurrentTab);
        Wealth.Instance.SetGold((int)held);
        GameSession.Top.HideUI();
        Assert.True(Wait(() => GameSession.Top == evolve && evolve.m_button.ValueEnabled), "the price stayed short of gold");
        int eggs = ItemCount(ItemType.EggPiece), stones = ItemCount(ItemType.DivineStone), count = SpiritCount;
        long gold = Wealth.Instance.Gold;
        Elemental elemental = pairs[0].Elemental;
        evolve.onClick();
        Assert.True(Wait(() => GameSession.Top == levelUp));
        Assert.Equal(2, pairs[0].SpiritData.grade);
        Assert.Equal(elemental, pairs[0].Elemental);
        Assert.Equal(count - 1, SpiritCount);
        Assert.Equal(eggs - 10, ItemCount(ItemType.EggPiece));
        Assert.Equal(stones - 5, ItemCount(ItemType.DivineStone));
        Assert.Equal(gold - 5000, Wealth.Instance.Gold);
    }

    // A spirit equipped in a slot of a +4 dragon (the starter package's, bought with the test's own paid purchase)
    // from the dragon detail popup, shown on the dragon in battle; then taken off again.
    [Fact]
    public void SpiritEquipOnDragon()
    {
        Spirit spirit = Fresh(1)[0];
        Func<InventoryData> held = () => DDUser.Instance.InventoryDatas.Values.FirstOrDefault(d => d.Unit && 0 < d.Unit.UnitData.SoulMax);
        if (held() == null)
        {
            EnsureFreeSlots(1);
            var starter = (ShopPackageInfoPopup)ShopPopup.ShowPackageInfoPopup(ShopTable.GetData(31), null);
            UM_InAppPurchaseManager.TestSetPurchase("pkg_starter", "order-starter");
            starter.onClickBuy();
            Assert.True(Wait(() => held() != null));
            Close();
        }
        InventoryData dragonData = held();
        Unit dragon = dragonData.Unit;
        InventoryCell dragonCell = UI_Singleton<InventoryUI>.Instance.GetInventoryCell(dragonData);
        if (!DDUser.Instance.isDispositionDragon(dragon))
        {
            dragonCell.onClick();
            dragonCell.onClickUse();
            Assert.True(Wait(() => DDUser.Instance.isDispositionDragon(dragon)));
        }
        if (UI_Singleton<InventoryUI>.Instance.SelectInventoryData != dragonData) dragonCell.onClick();
        UI_Singleton<InventoryUI>.Instance.onClickDetail();
        var detail = Popup<DragonDetailInfoPopup>();
        Assert.Equal(Math.Min(3, dragon.UnitData.SoulMax), detail.m_spiritSlotCells.Count(c => c.gameObject.activeSelf));
        detail.m_spiritSlotCells[0].onClick();
        var disposition = Popup<SpiritDispositionPopup>();
        disposition.m_grid.GetComponentsInChildren<SpiritCell>().First(c => CellSpirit(disposition, c) == spirit).onClick();
        Assert.True(Wait(() => dragon.EquipSpirit.Values.Contains(spirit)));
        Assert.True(DDUser.Instance.IsEquipSpirit(spirit));
        int slot = dragon.EquipSpirit.First(e => e.Value == spirit).Key;
        Assert.Equal(spirit.SpiritData.IconFileName, disposition.m_slotCells[slot].m_iconSprite.spriteName);
        BattleStage.Instance.isPause = false;
        Assert.True(Wait(() => BattleStage.Instance.playerUnits.Values.Any(u => u.unit == dragon && u.soulIcon.icon[0].sprite != null), 20));

        disposition.m_slotCells[slot].onClick();
        Assert.True(Wait(() => !dragon.EquipSpirit.Values.Contains(spirit)));
        Assert.False(DDUser.Instance.IsEquipSpirit(spirit));
    }

    static Spirit CellSpirit(SpiritDispositionPopup popup, SpiritCell cell)
    {
        return ((Dictionary<SpiritCell, Spirit>)typeof(SpiritDispositionPopup).GetField("m_cellSpirits", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(popup))[cell];
    }

    // Recruit cards — persuade after an ad (counted against the ad's daily limit), persuade without, buy one
    // with diamonds, refresh with a ticket.
    [Fact]
    public void Recruit()
    {
        EnsureFreeSlots(3);
        EnsureCash(1500);
        int dragons = DDUser.Instance.InventoryDatas.Values.Count(d => d.Unit);
        UI_Singleton<GameLayer>.Instance.onClickRecruit();
        var popup = Popup<HirePopup>();
        Assert.Equal(Wealth.Instance.InterviewTicket + "/" + Wealth.DEFAULT_TICKET, popup.m_ticketLabel.text);
        int hired = DDUser.Instance.Hires.Values.Count(h => h.success);
        int remain = DDUser.Instance.Hires[0].remainPersuadeCount;
        var ad = DDUser.Instance.GetAdvertisement(Config.ADVERTISEMENT_HIRE_ID);
        int views = ad ? ad.viewCount : 0;
        popup.m_cells[0].onClickNormal();
        Popup<HireAdPopup>().onClickAd();
        Assert.True(Wait(() => DDUser.Instance.Hires[0].remainPersuadeCount == remain - 1 && popup.Enabled));
        Assert.Equal(views + 1, DDUser.Instance.GetAdvertisement(Config.ADVERTISEMENT_HIRE_ID).viewCount);

        remain = DDUser.Instance.Hires[1].remainPersuadeCount;
        popup.m_cells[1].onClickNormal();
        Popup<HireAdPopup>().onClickNormal();
        Assert.True(Wait(() => DDUser.Instance.Hires[1].remainPersuadeCount == remain - 1 && popup.Enabled));

        int price = DDUser.Instance.Hires[2].price;
        long cash = Wealth.Instance.Cash;
        popup.m_cells[2].onClickSpecial();
        Popup<CommonDiamondConfirmPopup>().onClickCofirm();
        Assert.True(Wait(() => DDUser.Instance.Hires[2].success));
        Assert.Equal(cash - price, Wealth.Instance.Cash);
        Assert.True(Wait(() => DDUser.Instance.InventoryDatas.Values.Count(d => d.Unit) == dragons + DDUser.Instance.Hires.Values.Count(h => h.success) - hired));
        Assert.True(Wait(() => popup.m_cells[2].m_stampEffectSpine.gameObject.activeSelf && popup.Enabled));

        // Refresh: a ticket each while there are tickets, then 100 diamonds after a confirm.
        EngineHost.RunFor(2);
        while (true)
        {
            int tickets = Wealth.Instance.InterviewTicket, oldId = DDUser.Instance.Hires[0].id;
            cash = Wealth.Instance.Cash;
            popup.onClickRefresh();
            if (tickets == 0) Popup<CommonDiamondConfirmPopup>().onClickCofirm();
            Assert.True(Wait(() => DDUser.Instance.Hires[0].id != oldId && popup.Enabled));
            Assert.Equal(tickets == 0 ? cash - HirePopup.DEFAULT_REFRESH_DIAMOND : cash, Wealth.Instance.Cash);
            Assert.Equal(Math.Max(0, tickets - 1), Wealth.Instance.InterviewTicket);
            Assert.DoesNotContain(DDUser.Instance.Hires.Values, h => h.success);
            if (tickets == 0) break;
            EngineHost.RunFor(1);
        }
    }

    // Gold bought with diamonds (PurchaseConfirmPopup); a store product unpaid grants nothing, paid (the test's
    // own purchase) is granted by the server; the package popups; buying gold without the diamonds → diamond tab.
    [Fact]
    public void ShopAndPurchases()
    {
        EnsureCash(50);
        UI_Singleton<GameLayer>.Instance.onClickShop();
        var shop = Popup<ShopPopup>();
        Assert.Equal(ShopTable.GetData(ShopData.Type.Gold).Count, shop.GetComponentsInChildren<ShopGoldCell>().Length);
        long gold = Wealth.Instance.Gold, cash = Wealth.Instance.Cash;
        Cell<ShopGoldCell>(shop, 1).onClick();
        var confirm = Popup<PurchaseConfirmPopup>();
        Assert.Equal("50", confirm.m_priceLabel.text);
        confirm.onClickConfirm();
        Assert.True(Wait(() => Wealth.Instance.Cash == cash - 50 && Wealth.Instance.Gold == gold + 10000));

        shop.onClickDiaTab();
        ShopDiaCell dia = Cell<ShopDiaCell>(shop, 11);
        Assert.Equal("KRW 1,200", dia.m_button.m_valueLabel.text);
        cash = Wealth.Instance.Cash;
        dia.onClick();
        EngineHost.RunFor(2);
        Assert.Equal(cash, Wealth.Instance.Cash);
        UM_InAppPurchaseManager.TestSetPurchase(dia.Data.inappID, "order-shop");
        dia.onClick();
        Assert.True(Wait(() => Wealth.Instance.Cash == cash + 100));
        Assert.True(0 < DDUser.Instance.GetBuyProductCount(11));

        // A ONE store build (Config.store) pays through OneStoreIapManger, unpaid unless the test sets the payment.
        Config.store = Config.Store.oneStore;
        try
        {
            shop.SetTabMenu(ShopPopup.ShopTabMenu.Dia);
            EngineHost.RunFor(0.2f);
            dia = Cell<ShopDiaCell>(shop, 11);
            Assert.Equal("KRW 1200", dia.m_button.m_valueLabel.text);
            cash = Wealth.Instance.Cash;
            dia.onClick();
            EngineHost.RunFor(1);
            Assert.Equal(cash, Wealth.Instance.Cash);
            OneStoreIap.TestSetPurchase(dia.Data.oneInappID, "tx-shop");
            dia.onClick();
            Assert.True(Wait(() => Wealth.Instance.Cash == cash + 100));
        }
        finally
        {
            Config.store = Config.Store.gplay;
        }

        shop.onClickPackageTab();
        Assert.Equal(ShopTable.GetData(ShopData.Type.Package).Count, shop.GetComponentsInChildren<ShopPackageCell>().Length);
        Assert.IsType<ShopPackageInfoGoalRepeatPopup>(ShopPopup.ShowPackageInfoPopup(ShopTable.GetData(32), null));
        Close();
        var monthly = (ShopPackageInfoEqualRepeatPopup)ShopPopup.ShowPackageInfoPopup(ShopTable.GetData(33), null);
        EngineHost.RunFor(0.2f);
        cash = Wealth.Instance.Cash;
        monthly.onClickBuy();
        EngineHost.RunFor(2);
        Assert.Equal(cash, Wealth.Instance.Cash);
        UM_InAppPurchaseManager.TestSetPurchase("pkg_monthly", "order-monthly");
        monthly.onClickBuy();
        Assert.True(Wait(() => Wealth.Instance.Cash == cash + 300));
        Assert.Equal(1, DDUser.Instance.GetBuyProductCount(33));
        Assert.False(monthly.m_buyButton.Enabled);
        monthly.onClickReward();
        Assert.True(Wait(() => Wealth.Instance.Cash == cash + 350 && !monthly.m_rewardbutton.Enabled));
        Close();

        while (Wealth.Instance.Cash >= 200) BuyInShop(ShopPopup.ShopTabMenu.Gold, 2);
        shop = OpenShop(ShopPopup.ShopTabMenu.Gold);
        cash = Wealth.Instance.Cash;
        Cell<ShopGoldCell>(shop, 2).onClick();
        Popup<PurchaseConfirmPopup>().onClickConfirm();
        Popup<CommonConfirmPopup>().OnClickOK();
        Assert.True(Wait(() => GameSession.Top == shop));
        Assert.Equal(ShopPopup.ShopTabMenu.Dia, shop.CurrentTab);
        Assert.Equal(cash, Wealth.Instance.Cash);
    }

    // The rewarded-ad service — the ad plays to the end, each reward is reported to the server and counted
    // up to the table's daily limit; past it the server refuses and the count stays.
    [Fact]
    public void RewardedAdDailyLimit()
    {
        AdvertisementData data = AdvertisementTable.GetData(2);
        bool? watched = null;
        AdvertisementManager.instance.ShowAd(data.type, ok => watched = ok);
        Assert.True(Wait(() => watched != null));
        Assert.True(watched.Value);
        var ad = DDUser.Instance.GetAdvertisement(data.id);
        for (int i = ad ? ad.viewCount : 0; i <= data.limitCount; i++)
        {
            bool done = false;
            AdvertisementManager.instance.PostOnReward(data, () => done = true);
            Assert.True(Wait(() => done));
            Assert.Equal(Math.Min(i + 1, data.limitCount), DDUser.Instance.GetAdvertisement(data.id).viewCount);
        }
    }

    // Mail — the item mail claimed alone, the ad mail after its ad, then claim all empties the box.
    [Fact]
    public void MailClaimOneAdAndAll()
    {
        EnsureFreeSlots(1);
        UI_Singleton<GameLayer>.Instance.onClickMessage();
        var popup = Popup<MessagePopup>();
        Assert.True(PlayerPrefs.HasKey(MessagePopup.SAVE_FIRST_OPEN_MESSAGE_POPUP_KEY));
        // The server's welcome mails: diamonds, egg pieces, and diamonds behind an ad.
        Message item = DDUser.Instance.Messages.First(m => m.takeType == MessageTakeType.item);
        int eggs = ItemCount(ItemType.EggPiece);
        MailCell(popup, item).onClickGetReward();
        Assert.True(Wait(() => !DDUser.Instance.Messages.Contains(item)));
        Assert.Equal(eggs + item.takeNumber, ItemCount(ItemType.EggPiece));

        Message ad = DDUser.Instance.Messages.First(m => m.takeType == MessageTakeType.ad);
        var adData = DDUser.Instance.GetAdvertisement(ad.takeId);
        int views = adData ? adData.viewCount : 0, limit = AdvertisementTable.GetData(ad.takeId).limitCount;
        long cash = Wealth.Instance.Cash;
        MailCell(popup, ad).onClickGetReward();
        Assert.True(Wait(() => !DDUser.Instance.Messages.Contains(ad) && DDUser.Instance.GetAdvertisement(ad.takeId) && DDUser.Instance.GetAdvertisement(ad.takeId).viewCount == Math.Min(views + 1, limit)));
        Assert.Equal(cash + ad.takeNumber, Wealth.Instance.Cash);

        Assert.NotEmpty(DDUser.Instance.Messages);
        long before = Wealth.Instance.Cash;
        long diamonds = DDUser.Instance.Messages.Where(m => m.takeType == MessageTakeType.diamond).Sum(m => (long)m.takeNumber);
        popup.onClickAllReceive();
        Assert.True(Wait(() => DDUser.Instance.Messages.Count == 0));
        Assert.Equal(before + diamonds, Wealth.Instance.Cash);
        Assert.True(popup.m_emptyObject.activeSelf);
    }

    static MessageCell MailCell(MessagePopup popup, Message message)
    {
        return popup.GetComponentsInChildren<MessageCell>()[DDUser.Instance.Messages.IndexOf(message)];
    }
}

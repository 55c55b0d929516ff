using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Lorneren;
using UnityEngine;
using Xunit;

// The main HUD over the running battle, from the entered game on (the account starts with
// Fire Drake 101 and Gale Wyvern 103 placed, so team bonus 1 "Bond of Flame" is on).
[Collection("game")]
public class BattleHudTests
{
    public BattleHudTests(GameSession game) { game.EnterGame(); CloseAll(); }

    static GameLayer Hud { get { return UI_Singleton<GameLayer>.Instance; } }
    static BattleStage Stage { get { return BattleStage.Instance; } }

    static void CloseAll()
    {
        EngineHost.RunUntil(() => !Singleton<DDWWW>.Instance.isLoading, 5);
        PopupUI.HideAllPopup();
        EngineHost.RunFor(0.3f);
    }

    static bool Wait(Func<bool> cond, float seconds = 30) { return EngineHost.RunUntil(cond, seconds); }

    static T Popup<T>() where T : PopupUI { return GameSession.WaitPopup<T>(); }

    // A mouse press and release at a screen point.
    static void Click(Vector3 screen)
    {
        EngineHost.SetMouse(screen, true);
        EngineHost.RunFor(0.2f);
        EngineHost.SetMouse(screen, false);
        EngineHost.RunFor(0.2f);
    }

    // True when text holds the LangPack text `key` (in the current language) with any arguments.
    static bool Says(string text, string key)
    {
        return Regex.IsMatch(text, Regex.Replace(Regex.Escape(LangPack.Get(key)), @"\\\{\d}", ".*"));
    }

    static long s_revivalGold;

    static InventoryData FirstItem(ItemType type)
    {
        return DDUser.Instance.InventoryDatas.Values.FirstOrDefault(d => d.Item && d.Item.ItemData.itemType == type);
    }

    // Dead placed dragons come back as the player brings them: dragon detail → revival (gold once, then diamonds).
    static void Fight()
    {
        foreach (Unit unit in DDUser.Instance.DispositionDragons.Values.Where(u => u && u.lifeStatus == Unit.LifeStatus.dead).ToList())
        {
            long gold = Wealth.Instance.Gold;
            PopupUI.ShowPopup(PopupType.DragonDetailInfoPopup, new DragonDetailInfoPopupData(unit));
            Popup<DragonDetailInfoPopup>().onClickRevival();
            if (unit.goldReviveCount == 0) Popup<RevivalPopup>().onClickGold(); else Popup<RevivalPopup>().onClickCash();
            Assert.True(Wait(() => unit.lifeStatus == Unit.LifeStatus.alive, 10), "no revival");
            s_revivalGold += gold - Wealth.Instance.Gold;
            CloseAll();
        }
    }

    // Lets the battle run until cond holds, reviving the team whenever it has fallen.
    static bool Battle(Func<bool> cond, int rounds = 5)
    {
        Func<bool> fallen = () => !DDUser.Instance.DispositionDragons.Values.Any(u => u && u.lifeStatus != Unit.LifeStatus.dead);
        for (int i = 0; i < rounds; i++)
        {
            Fight();
            if (Wait(() => cond() || fallen(), 60) && cond()) return true;
        }
        return false;
    }

    // Buys an item product in the shop's item tab (paid in diamonds; short diamonds are bought in the store
    // with a purchase this test sets, as the billing stand-in answers unpaid otherwise).
    static void Buy(int productId)
    {
        ShopData data = ShopTable.GetData(productId);
        while (Wealth.Instance.Cash < data.Price)
        {
            DDUser.ShowShopPopup(new ShopPopupData(ShopPopup.ShopTabMenu.Dia));
            ShopDiaCell dia = Popup<ShopPopup>().GetComponentsInChildren<ShopDiaCell>().First();
            long cash = Wealth.Instance.Cash;
            UM_InAppPurchaseManager.TestSetPurchase(dia.Data.inappID, "order-" + Guid.NewGuid());
            dia.onClick();
            Assert.True(Wait(() => Wealth.Instance.Cash > cash, 10), "no diamonds bought");
            CloseAll();
        }
        DDUser.ShowShopPopup(new ShopPopupData(ShopPopup.ShopTabMenu.Item));
        Popup<ShopPopup>().SetTabMenu(ShopPopup.ShopTabMenu.Item);
        ((ShopPopup)GameSession.Top).GetComponentsInChildren<ShopGoldCell>().First(c => c.Data.id == productId).onClick();
        long before = Wealth.Instance.Cash;
        Popup<PurchaseConfirmPopup>().onClickConfirm();
        Assert.True(Wait(() => Wealth.Instance.Cash < before, 10), "product " + productId + " not bought");
        CloseAll();
    }

    static bool NextBattle()
    {
        int wave = Stage.wave;
        return Battle(() => Stage.wave > wave && Stage.currentStatus == BattleStage.Status.Battle);
    }

    // Menu buttons open their screens; badges follow the data (hire tickets full, mail arriving, mail opened).
    [Fact]
    public void MenuButtonsOpenScreensAndBadgesFollowData()
    {
        Assert.Equal(Wealth.Instance.isFullInterviewTicket, Hud.m_hireBadgeObject.activeSelf);
        // another player becomes a friend, sends the day's friendship gold (it arrives as mail) and leaves again
        int other;
        var mailer = GameSession.SecondPlayer("mailer", out other);
        bool asked = false;
        DDWWW.Instance.Post(Config.URL_FRIEND_REQUEST, new Dictionary<string, object> { { "userId", other } }, (status, json) => asked = true);
        Assert.True(Wait(() => asked, 10), "no friend request");
        string me = "{\"requestId\":" + DDUser.Instance.UserID + ",\"friendId\":" + DDUser.Instance.UserID + ",\"accept\":true}";
        mailer(Config.URL_FRIEND_ACCEPT, me);
        mailer(Config.URL_FRIEND_SEND_POINT, me);
        mailer(Config.URL_FRIEND_DELETE, me);
        Assert.True(Wait(() => Hud.m_messageBadgeObject.activeSelf, 10) && Hud.m_menuBadgeObject.activeSelf, "no badge for the mail");
        Hud.onClickMessage();
        Popup<MessagePopup>();
        Assert.False(Hud.m_messageBadgeObject.activeSelf);
        CloseAll();
        Hud.onClickCollect();
        Popup<CollectionPopup>();
        CloseAll();
        Hud.onClickSpiritGacha();
        Popup<SpiritGachaPopup>();
        CloseAll();
        Hud.onClickDragonDispositionPopup();
        Popup<DragonDispositionPopup>();
        CloseAll();
        Assert.False(Hud.m_alertDispositionDragon.activeSelf, "dragons are placed: no placement alert");
    }

    // The placed dragons fight the server's wave; the cleared wave is reported and the server's
    // reward comes back into the wealth, the exp and the wave count.
    [Fact]
    public void AutoBattleClearsWaveForServerReward()
    {
        Assert.True(Battle(() => Stage.currentStatus == BattleStage.Status.Battle), "no wave fought");
        Assert.Contains(Stage.enemyUnits.Values, u => u.isAvailableTarget && u.appearInfo != null);
        long gold = Wealth.Instance.Gold + s_revivalGold;
        int waves = DDUser.Instance.CurrentStageWave;
        Assert.True(NextBattle(), "the wave was never cleared");
        Assert.True(Wealth.Instance.Gold + s_revivalGold > gold, "no gold for the wave");
        Assert.True(DDUser.Instance.CurrentStageWave > waves);
        Assert.True(Stage.playerUnits.Values.All(u => u.battleUnitData.CurrentHP > 0));
    }

    // A kill quest the server reports done flies its coins to the gold counter and claims the
    // reward; the server then counts the quest again from zero, still asking for 3 kills.
    [Fact]
    public void FinishedQuestFliesCoinsAndClaimsReward()
    {
        Assert.True(Battle(() => UnityEngine.Object.FindObjectsOfType<QuestCoinEffect>().Any(c => c.status != QuestCoinEffect.Status.None), 8), "no quest finished");
        Quest done = DDUser.Instance.Quests.First(q => q.success);
        QuestCell cell = UI_Singleton<QuestUI>.Instance.m_cells[DDUser.Instance.Quests.IndexOf(done)];
        Assert.Equal(string.Format(LangPack.Get("QuestDesc_1"), MonsterTable.GetData(done.monsterId).name, done.count), cell.m_descLabel.text);
        long gold = Wealth.Instance.Gold;
        Assert.True(Wait(() => DDUser.Instance.Quests.All(q => !q.success) && Wealth.Instance.Gold >= gold + done.rewardGold, 10), "the reward was never claimed");
        Assert.Equal(string.Format(LangPack.Get("QuestDesc_1"), MonsterTable.GetData(done.monsterId).name, 3), cell.m_descLabel.text);   // asks for 3 again
    }

    // The speed check compares game time with real time over each stage; at real speed nothing
    // happens, the tenth stage run more than 1.2x too fast quits the game.
    [Fact]
    public void SpeedCheckQuitsOnTenthFastStage()
    {
        float speed = EngineHost.Speed;
        try
        {
            EngineHost.QuitRequested = false;
            EngineHost.Speed = 1;
            for (int i = 0; i < 10; i++)
            {
                Hud.CheckStartStageTime();
                EngineHost.RunFor(0.5f);
                Hud.CheckTimeScale();
            }
            Assert.False(EngineHost.QuitRequested);
            EngineHost.Speed = 4;
            for (int i = 0; i < 10; i++)
            {
                Hud.CheckStartStageTime();
                EngineHost.RunFor(1);
                Hud.CheckTimeScale();
            }
            Assert.True(EngineHost.QuitRequested);
        }
        finally
        {
            EngineHost.Speed = speed;
            EngineHost.QuitRequested = false;
        }
    }

    // Plays as this account on a server of the test's own, which holds only this player (dragons 101 and 103 placed) at
    // the given level and exp; then back to the game's server.
    static void OnOwnServer(int level, long exp, Action play)
    {
        string state = Path.Combine(EngineHost.DataRoot, "own-server.json");
        File.WriteAllText(state, JsonSerializer.Serialize(new[] { new { Id = 1, Username = PlayerPrefs.GetString(DDUser.SAVE_PLATFORMID_KEY),
            UserType = PlayerPrefs.GetString(DDUser.SAVE_PLATFORMTYPE_KEY), Nickname = DDUser.Instance.NickName, Level = level, Exp = exp, StageId = 1, NextKey = 3,
            Inventory = new[] { new { Type = "dragon", Key = 1, Id = 101, Slot = 1 }, new { Type = "dragon", Key = 2, Id = 103, Slot = 2 } },
            DragonSlots = new Dictionary<int, Dictionary<int, int>> { { 1, new Dictionary<int, int> { { 0, 1 }, { 1, 2 } } } } } }));
        int port;
        var server = GameSession.StartServer("--state \"" + state + "\"", out port);
        string url = Config.BASE_URL;
        try
        {
            DDUser.GoTitle();
            Config.BASE_URL = "http://127.0.0.1:" + port + "/";
            GameSession.Current.EnterGame();
            CloseAll();
            play();
        }
        finally
        {
            Config.BASE_URL = url;
            server.Kill();
            DDUser.GoTitle();
        }
        GameSession.Current.EnterGame();
    }

    // Every tenth level (not on iOS, not yet reviewed) asks for a review; the review is recorded
    // by the server (50 diamonds) and opens the store page. The player stands one kill short of level 10.
    [Fact]
    public void TenthLevelAsksForReview()
    {
        OnOwnServer(9, LevelTable.GetData(9).Exp - 1, () =>
        {
            Assert.True(Battle(() => GameSession.Top is ReviewPopup), "no review asked");
            Assert.Equal(10, DDUser.Instance.Level);
            Assert.True(Hud.m_levelupSpine.gameObject.activeSelf);
            long cash = Wealth.Instance.Cash;
            Popup<ReviewPopup>().onClickReview();
            Assert.True(Wait(() => Wealth.Instance.Cash == cash + 50), "the review was not rewarded");
            Assert.Contains(LangPack.Get("ReviewURLAndroid"), EngineHost.OpenedUrls);
            Assert.True(Wait(() => GameSession.Top == null, 5), "the review popup stayed");
        });
    }

    static void UseDragon(Unit unit)
    {
        int count = DDUser.Instance.GetDispositionDragonCount();
        UI_Singleton<InventoryUI>.Instance.GetInventoryCell(DDUser.Instance.InventoryDatas.Values.First(d => d.Unit == unit)).onClickUse();
        Assert.True(Wait(() => DDUser.Instance.GetDispositionDragonCount() != count, 10), "placement not answered");
    }

    // A stage chosen in the drop-down runs and the server's stage is saved;
    // on the Fire-only stage the dragons (eggs below +4) sit out. Taking every dragon off the field raises
    // the placement alert; placing them back warns of the element, then shows a tip.
    [Fact]
    public void StageSelectionAndFieldAlerts()
    {
        var menu = UI_Singleton<StageUI>.Instance.m_dropDownMenu;
        try
        {
            menu.m_items.First(i => i.Index == 6).onClickButton();
            Popup<StageEnterPopup>();
            Assert.Equal(6, Stage.stageData.id);
            Assert.False(UI_Singleton<QuestUI>.Instance.m_panel.activeSelf);
            Assert.True(Wait(() => PlayerPrefs.GetInt(DDUser.SAVE_LOCAL_STAGE_ID) == 6 && Stage.enemyUnits.Values.Any(u => u.isAvailableTarget)));
            Assert.All(Stage.playerUnits.Values.Where(u => u.enabled && u.unit != null), u => Assert.Equal(u.unit.Elemental != Elemental.Fire, u.isBackgroundUnit));
            CloseAll();
            var placed = DDUser.Instance.DispositionDragons.Values.Where(u => u).OrderBy(u => u.Elemental == Elemental.Fire).ToList();
            foreach (Unit unit in placed) UseDragon(unit);
            Assert.True(Hud.m_alertDispositionDragon.activeSelf);
            UseDragon(placed[0]);
            Assert.False(Hud.m_alertDispositionDragon.activeSelf);
            Assert.True(Hud.m_elementSprite.gameObject.activeSelf);
            Assert.Equal(string.Format(LangPack.Get("AlertElement"), LangPack.Get("Fire")), Hud.m_elementLabel.text);
            foreach (Unit unit in placed.Skip(1)) UseDragon(unit);
            Assert.Contains(Enumerable.Range(1, 9), i => Hud.m_elementLabel.text == LangPack.Get("AlertElementTip_" + i));
        }
        finally
        {
            CloseAll();
            menu.m_items.First(i => i.Index == 1).onClickButton();
            Assert.True(Battle(() => Stage.stageData.id == 1 && Stage.currentStatus == BattleStage.Status.Battle));
        }
    }

    // A net bought in the shop, used from the inventory on the wild dragon of the wave: the server
    // rolls the catch; the effect tells it and a caught dragon joins the inventory after the animation.
    // Used with no wild dragon ready, the net does nothing (harmless mistake).
    [Fact]
    public void CaptureNetCatchesWildDragon()
    {
        if (FirstItem(ItemType.Capture) == null) Buy(22);
        Assert.True(Wait(() => Stage.captureStatus != CaptureDragon.CaptureStatus.Ready, 60));
        Item net = FirstItem(ItemType.Capture).Item;
        int nets = net.count;
        UI_Singleton<InventoryUI>.Instance.GetInventoryCell(FirstItem(ItemType.Capture)).onClickUse();
        EngineHost.RunFor(1);
        Assert.Equal(nets, net.count);
        Assert.False(Hud.m_cpatureEffect.gameObject.activeSelf);

        Assert.True(Battle(() => Stage.captureStatus == CaptureDragon.CaptureStatus.Ready), "no wild dragon appeared");
        int dragons = DDUser.Instance.InventoryDatas.Values.Count(d => d.Unit);
        UI_Singleton<InventoryUI>.Instance.GetInventoryCell(FirstItem(ItemType.Capture)).onClickUse();
        Assert.True(Wait(() => Hud.m_cpatureEffect.gameObject.activeSelf, 10), "no capture effect");
        Assert.Equal(nets - 1, FirstItem(ItemType.Capture).Item.count);
        bool caught = Says(Hud.m_captureEffectText.text, "CaptureResultSuccess");
        Assert.True(caught || Says(Hud.m_captureEffectText.text, "CaptureResultFail"), Hud.m_captureEffectText.text);
        Assert.Equal(dragons + (caught ? 1 : 0), DDUser.Instance.InventoryDatas.Values.Count(d => d.Unit));
        if (caught) Assert.Contains(DDUser.Instance.InventoryDatas.Values, d => d.Unit && d.Unit.CapturedStageID == Stage.stageData.id);
    }

    // The gold egg floats in on a battle (cool-down over), a mouse press on it (not beside it) asks to watch the ad;
    // declined, the egg stays; the watched ad is rewarded by the server (a supply box); the egg then stays away for the cool-down.
    [Fact]
    public void GoldEggAdRewardsSupplyBox()
    {
        DDUser.Instance.GoldEggAdvertisement.lastViewDate = DateTime.MinValue;   // half an hour later
        if (!Stage.adObj.isShow) Assert.True(NextBattle(), "no next battle");
        Assert.True(Wait(() => Stage.adObj.isReadyAD, 5), "the egg never landed");
        int views = DDUser.Instance.GoldEggAdvertisement.viewCount;
        int boxes = DDUser.Instance.GetInventoryItemCount(ItemType.LuckyBox);
        Vector3 egg = Camera.main.WorldToViewportPoint(Stage.adObj.transform.position);
        egg = new Vector3(egg.x * Screen.width, egg.y * Screen.height);
        Click(egg + new Vector3(0, Screen.height / 4f));
        Assert.False(GameSession.Top is AdvertisementConfirmPopup, "a press beside the egg opened the ad");
        Click(egg);
        Popup<AdvertisementConfirmPopup>().OnClickCancel();
        EngineHost.RunFor(1);
        Assert.True(Stage.adObj.isShow && Stage.adObj.isReadyAD, "declined: the egg stays for another tap");
        Stage.adObj.OnClick();
        Popup<AdvertisementConfirmPopup>().OnClickOK();
        Assert.True(Wait(() => DDUser.Instance.GetInventoryItemCount(ItemType.LuckyBox) == boxes + 1, 10), "no reward for the ad");
        Assert.Equal(views + 1, DDUser.Instance.GoldEggAdvertisement.viewCount);
        // the egg leaves after its closing animation, not only when the stage changes (the battle paused)
        Stage.isPause = true;
        try { Assert.True(Wait(() => !Stage.adObj.isShow, 3), "the egg stayed"); }
        finally { Stage.isPause = false; }
        Assert.True(NextBattle());
        Assert.False(Stage.adObj.isShow, "the egg came back within its cool-down");
    }

    // The counters roll to the new wealth; the gold and diamond buttons open the shop on their tab.
    [Fact]
    public void WealthCountersFollowWealthAndOpenShop()
    {
        var wealth = UI_Singleton<WealthUI>.Instance;
        long gold = Wealth.Instance.Gold;
        Assert.True(Battle(() => Wealth.Instance.Gold > gold), "no gold came in");
        // both counters roll (the diamonds' maybe still from an earlier change) and come to rest on the wealth
        Assert.True(Wait(() => wealth.m_goldValueLabel.text == Wealth.Instance.Gold.ToString() && wealth.m_cashValueLabel.text == Wealth.Instance.Cash.ToString(), 5));
        // a gain spent again while the counter rolls: it still comes to rest (the battle paused, so no gold comes in)
        Stage.isPause = true;
        try
        {
            gold = Wealth.Instance.Gold;
            Wealth.Instance.SetGold((int)gold + 1000);
            EngineHost.RunFor(0.3f);
            Wealth.Instance.SetGold((int)gold);
            Assert.True(Wait(() => wealth.m_goldValueLabel.text == gold.ToString(), 5), "the gold counter froze mid-roll");
        }
        finally { Stage.isPause = false; }
        wealth.onClickGold();
        Assert.Equal(ShopPopup.ShopTabMenu.Gold, Popup<ShopPopup>().CurrentTab);
        CloseAll();
        wealth.onClickDia();
        Assert.Equal(ShopPopup.ShopTabMenu.Dia, Popup<ShopPopup>().CurrentTab);
    }

    // The team bonus of the placed dragons shows as a buff cell; the detail list names the bonus. Bonuses and
    // buffs reach the battle's stats.
    [Fact]
    public void TeamBonusShowsInBuffHud()
    {
        Assert.Contains(1, DDUser.Instance.BuffPool.TeamBuffIds);
        BuffCell cell = Hud.BuffUI.Cells[BuffType.TeamAttack];
        Assert.Equal(BuffCell.Status.Show, cell.status);
        Assert.Equal("+5", cell.m_valueLabel.text);
        Hud.BuffUI.ToggleDetailUI();
        var names = Hud.BuffUI.m_buffDetailUI.GetComponentsInChildren<BuffDetailCell>().Where(c => c.gameObject.activeInHierarchy).Select(c => c.m_nameLabel.text).ToList();
        Assert.Contains(names, n => n.Contains(TeamBuffTable.GetData(1).name));
        Hud.BuffUI.ToggleDetailUI();
        Assert.Empty(Hud.BuffUI.m_buffDetailUI.GetComponentsInChildren<BuffDetailCell>().Where(c => c.gameObject.activeInHierarchy));

        // In battle a team HP bonus scales the whole HP, as the Attack bonus does ("Bond of the Sea": HP +5%).
        BattleUnit member = Stage.playerUnits.Values.First(u => u.unit != null);
        float charm = member.battleUnitData.GetCharmValue(EKUnitStatusType.hp_up);
        DDUser.Instance.BuffPool.UpdateTeamBuffs(new List<int> { 2 });
        Assert.Equal((member.unit.HP + charm) * 1.05f, member.battleUnitData.HP, 1);
        DDUser.Instance.BuffPool.UpdateTeamBuffs(new List<int> { 1 });

        // A skill's speed buff shows at once in the animation speed (an attack speed charm on).
        DDUser.Instance.BuffPool.Updates(new JSONObject("{\"AttackSpeed\": {\"value\": 10}}"));
        member.ApplyStatus("wind_slash", EKSkillTable.GetSkillData("wind_slash").attributes.First(a => a.actionData.statusType == EKUnitStatusType.speed_up));
        Assert.Equal(member.animator.animationSpeed, member.modelSkeleton.timeScale);
        DDUser.Instance.BuffPool.Updates(new JSONObject("{\"AttackSpeed\": {\"value\": 0}}"));
    }

    // Own gains are chat lines; an enchant is broadcast by the server and comes back as a notice line.
    [Fact]
    public void ChatShowsGainsAndServerNotices()
    {
        var chat = UI_Singleton<ChatUI>.Instance;
        Assert.True(Battle(() => Says(chat.m_logLabel.text, "NoticeSelfGain")), "no gain line");
        if (FirstItem(ItemType.Enchant) == null) Buy(21);
        InventoryData dragon = DDUser.Instance.InventoryDatas.Values.Where(d => d.Unit).OrderBy(d => d.Unit.enchant).First();
        UI_Singleton<InventoryUI>.Instance.GetInventoryCell(dragon).onClickEnchant();
        Popup<DragonEnchantPopup>().onClickEnchant();
        Func<bool> notice = () => chat.m_logLabel.text.Split('\n').Reverse().Take(3).Any(l => l.Contains(DDUser.Instance.NickName) && (Says(l, "NoticeEnchantSuccess") || Says(l, "NoticeEnchantFail")));
        Assert.True(Wait(notice, 20), chat.m_logLabel.text);
    }

    // Signs in anew on the server at url; a new account there names itself.
    static void SignIn(string url)
    {
        DDUser.GoTitle();
        Config.BASE_URL = url;
        GameSession.Current.EnterGame();
    }

    // Reports a watched ad as the rewarded-ad service does; the ad's view count afterwards.
    static int Views(int adId)
    {
        bool done = false;
        AdvertisementManager.instance.PostOnReward(AdvertisementTable.GetData(adId), () => done = true);
        Assert.True(Wait(() => done, 10));
        PopupUI.HideAllPopup();
        return DDUser.Instance.GetAdvertisement(adId).viewCount;
    }

    // Attendance, the monthly package and the gold-egg ad over two days, on a server of the test's own that keeps its players in a state file: moving every
    // time stored there a day back moves the server's clock a day on. A new account attends day 1 with no connect bonus,
    // sees a second gold-egg ad inside its cool time refused and takes the monthly package's reward once; the next day
    // it attends day 2, gets the bonus for the minutes away, views the ad again from a count of 0 and takes the reward again.
    [Fact]
    public void AttendanceConnectBonusAdsAndDailyPackageNextDay()
    {
        string state = Path.Combine(Path.GetTempPath(), "next-day-" + Guid.NewGuid() + ".json"), url = Config.BASE_URL;
        int port;
        var server = GameSession.StartServer("--tutorial -1 --state \"" + state + "\"", out port);
        try
        {
            SignIn("http://127.0.0.1:" + port + "/");
            var attend = Popup<AttendancePopup>();
            Assert.Equal(string.Format(LangPack.Get("AttendanceDay"), 1), attend.m_dayLabel.text);
            Assert.Equal(string.Format(LangPack.Get("MessageDesc_gold"), AttendanceTable.Datas[0].RewardValue), attend.m_rewardLabel.text);
            Assert.Equal(0, DDUser.Instance.AttendDuration);
            CloseAll();
            Assert.Equal(1, Views(1));
            Assert.Equal(1, Views(1));
            var monthly = (ShopPackageInfoEqualRepeatPopup)ShopPopup.ShowPackageInfoPopup(ShopTable.GetData(33), null);
            EngineHost.RunFor(0.2f);
            long cash = Wealth.Instance.Cash;
            UM_InAppPurchaseManager.TestSetPurchase("pkg_monthly", "order-" + Guid.NewGuid());
            monthly.onClickBuy();
            Assert.True(Wait(() => Wealth.Instance.Cash == cash + 350 && !monthly.m_rewardbutton.Enabled, 10), "bought and taken");
            DDUser.GoTitle();
            EngineHost.RunFor(1);
            server.Kill();
            server.WaitForExit();
            File.WriteAllText(state, Regex.Replace(File.ReadAllText(state), @"20\d\d-\d\d-\d\dT[\d:.]+Z?",
                m => DateTime.Parse(m.Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).AddDays(-1).ToString("o")));

            server = GameSession.StartServer("--tutorial -1 --state \"" + state + "\"", out port);
            SignIn("http://127.0.0.1:" + port + "/");
            Assert.Equal(string.Format(LangPack.Get("AttendanceDay"), 2), Popup<AttendancePopup>().m_dayLabel.text);
            GameSession.Top.OnClickCancel();
            var bonus = Popup<ConnectBonusPopup>();
            Assert.True(DDUser.Instance.AttendDuration >= 24 * 60 && DDUser.Instance.AttendBonusEgg > 0 && DDUser.Instance.AttendBonusScroll > 0);
            Assert.Equal(string.Format(LangPack.Get("EmptyTime"), DDUser.Instance.AttendDuration), bonus.m_emptyTimeLabel.text);
            Assert.Equal(DDUser.Instance.AttendBonusGold.ToString(), bonus.m_goldLabel.text);
            Assert.Equal(DDUser.Instance.AttendBonusEgg.ToString(), bonus.m_eggLabel.text);
            bonus.onClick();
            Assert.True(Wait(() => GameSession.Top == null, 5), "the bonus popup stayed");
            Assert.Equal(0, DDUser.Instance.GetAdvertisement(1).viewCount);
            Assert.Equal(1, Views(1));
            monthly = (ShopPackageInfoEqualRepeatPopup)ShopPopup.ShowPackageInfoPopup(ShopTable.GetData(33), null);
            EngineHost.RunFor(0.2f);
            Assert.Equal("(1 / 28)", monthly.m_rewardInfoCountLabel.text);
            cash = Wealth.Instance.Cash;
            monthly.onClickReward();
            Assert.True(Wait(() => Wealth.Instance.Cash == cash + 50 && monthly.m_rewardInfoCountLabel.text == "(2 / 28)", 10), "taken again");
        }
        finally
        {
            Config.BASE_URL = url;
            server.Kill();
            File.Delete(state);
        }
        DDUser.GoTitle();
        EngineHost.RunFor(1);
        GameSession.Current.EnterGame();
    }

    // The server's events on the HUD calendar and in the calendar popup; the all-day event is on now.
    [Fact]
    public void CalendarShowsServerEvents()
    {
        CalendarCell cell = Hud.m_eventCalendarUI.m_cells[0];
        Assert.Equal("00:00~24:00", cell.m_timeLabel.text);
        Assert.Equal(string.Format(LangPack.Get("EventCalendar_None"), 2), cell.m_contentLabel.text);
        Assert.True(cell.m_selectObject.activeSelf);
        Hud.onClickCalendar();
        var cells = Popup<CalendarPopup>().GetComponentsInChildren<CalendarCell>();
        Assert.Equal(DDUser.Instance.Events.Count, cells.Length);
        Assert.Equal("20:00~24:00", cells[1].m_timeLabel.text);
    }
}

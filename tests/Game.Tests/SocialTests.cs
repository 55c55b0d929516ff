/*
 * Drives the friends, collection, ranking, colosseum, gold dungeon, tower, settings and tutorial
 * screens of one running game through their own click handlers. It checks both the labels shown
 * and the managers that the server's replies fill. All tests share the GameSession of the xUnit
 * "game" collection, so each one starts and ends at Home, with popups closed and the game on a
 * normal stage. Until runs engine frames until a condition holds; on timeout it names the top
 * popup and the last engine error. Gift, Preset and the tutorial test change the account or the
 * server address, and later steps in each test read the state earlier steps left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorneren;
using UnityEngine;
using Xunit;

// Friends, collection, rankings, colosseum and its replay, emoticons, gold dungeon, infinity tower,
// settings, language, player record, tutorial, team bonus and the stage-enter notice, from the HUD's own handlers.
[Collection("game")]
public class SocialTests : IDisposable
{
    public SocialTests(GameSession game) { game.EnterGame(); Home(); }
    public void Dispose() { Home(); }

    /// <summary>
    /// Clicks the UIButton of the button at that zero-based position in the menu, the same handler
    /// a tap reaches, so the menu switches its layer as it would for a player.
    /// </summary>
    static void Tab(dhToggleButtonsB menu, int index) { menu.m_buttons[index].GetComponent<UIButton>().OnClick(); }
    /// <summary>
    /// Polls for up to 20 seconds by default. The failure message carries the top popup's name and
    /// the last engine error, because a timeout alone does not tell which screen stalled.
    /// </summary>
    static void Until(Func<bool> cond, string what, float seconds = 20)
    {
        Assert.True(EngineHost.RunUntil(cond, seconds), what + "; top: " + (GameSession.Top ? GameSession.Top.name : "none") + "; " + EngineHost.Errors.LastOrDefault());
    }
    /// <summary>
    /// Skips hidden rows, so the result is the first row a player would see. First throws when no
    /// row is visible, which fails the test at that point.
    /// </summary>
    static T Cell<T>(Component layer) where T : Component { return layer.GetComponentsInChildren<T>().First(c => c.gameObject.activeInHierarchy); }
    static StageUI Stage { get { return UI_Singleton<StageUI>.Instance; } }

    // Takes the starter gift of that kind out of the mailbox (the game's receive request) unless it was taken already.
    static void Gift(MessageTakeType type, int id)
    {
        // Only a message with that take type, that id and the text "Gift" matches. When none is
        // left, the call returns at once, so calling Gift twice on the shared session is harmless.
        Message mail = DDUser.Instance.Messages.FirstOrDefault(m => m.takeType == type && m.takeId == id && m.text == "Gift");
        if (mail == null) return;
        bool done = false;
        // The receive request is posted directly rather than through the mailbox screen, so the
        // callback drops the message from the local list itself and sets the flag that the next
        // Until polls.
        DDWWW.Instance.Post(Config.URL_MESSAGE_RECEIVE, new Dictionary<string, object> { { "messageId", mail.id } }, (s, d) => { DDUser.Instance.RemoveMessage(mail); done = true; });
        Until(() => done, "gift received");
    }

    // Closes every popup and goes back to a normal stage, as a player would before the next job.
    static void Home()
    {
        PopupUI.HideAllPopup();
        StageData stage = Stage.CurrentStageData;
        // A PvP stage, a stage with a special type or an elemental stage all count as away from
        // home. Only those trigger the change back to stage 1, and the change can open popups of
        // its own, so they are closed again.
        if (stage != null && (stage.isPVP || stage.stageType != StageType.None || stage.UseElemental != Elemental.None))
        {
            Stage.ChangeStage(1);
            PopupUI.HideAllPopup();
        }
        // Runs one second of frames so that closing popups and replies still in flight settle
        // before the next step reads the state.
        EngineHost.RunFor(1);
    }

    [Fact]
    public void Friends_AcceptSendSearchRequestDelete()
    {
        UI_Singleton<GameLayer>.Instance.onClickFriend();
        var popup = GameSession.WaitPopup<FriendPopup>();
        // Baseline count. The later checks expect it to grow by two (the accepted request and the
        // answered request) and then shrink by one (the deletion).
        int friends = FriendManager.Instance.FriendListDict.Count;

        Tab(popup.m_menuButtons, 2);
        Until(() => popup.m_layers[2].gameObject.activeSelf, "request tab");
        // Rival1 must already be waiting in the request list, and the count label must say exactly
        // one request, before the accept is clicked.
        Friend rival = FriendManager.Instance.FriendRequestDict.Values.First(f => f.fullName == "Rival1");
        Assert.Equal(string.Format(LangPack.Get("FriendRequestCount"), 1), popup.m_layers[2].m_countLabel.text);
        Cell<FriendRequestCell>(popup.m_layers[2]).onClickAccept();
        Until(() => FriendManager.Instance.FriendListDict.ContainsKey(rival.userId), "accepted friend in the list");
        Assert.Empty(FriendManager.Instance.FriendRequestDict);

        Tab(popup.m_menuButtons, 0);
        var listCell = Cell<FriendListCell>(popup.m_layers[0]);
        Assert.Equal("Rival1", listCell.m_friendInfoUI.m_nameLabel.text);
        listCell.onClickSend();
        // Once the point is sent, ValidSendPoint turns false for that friend, and the row's send
        // button must follow it.
        Until(() => !FriendManager.Instance.FriendListDict[rival.userId].ValidSendPoint(), "point sent once a day");
        Assert.False(listCell.m_sendButton.Enabled);

        // Search: an empty name is ignored (the suggestions stay); a name finds the player, a request befriends the rival.
        Tab(popup.m_menuButtons, 1);
        var search = (FriendSearchLayer)popup.m_layers[1];
        Until(() => search.gameObject.activeSelf && FriendManager.Instance.FriendSearchDict.Count > 0, "suggestions");
        int suggested = FriendManager.Instance.FriendSearchDict.Count;
        // Typing and then clearing makes the field reach empty through a real change. Submitting
        // the empty name must leave the suggestion list exactly as it was.
        search.m_input.value = "x";
        search.m_input.value = "";
        search.m_input.Submit();
        // One second is enough for any search reply to come back, so an unchanged count shows that
        // no search was made.
        EngineHost.RunFor(1);
        Assert.Equal(suggested, FriendManager.Instance.FriendSearchDict.Count);
        search.m_input.value = "Rival2";
        search.m_input.Submit();
        Until(() => FriendManager.Instance.FriendSearchDict.Count == 1, "one player found");
        Assert.Equal("Rival2", Cell<FriendSearchCell>(search).m_friendInfoUI.m_nameLabel.text);
        Cell<FriendSearchCell>(search).onClickRequest();
        Until(() => FriendManager.Instance.FriendListDict.Values.Any(f => f.fullName == "Rival2"), "request answered");
        Assert.Equal(friends + 2, FriendManager.Instance.FriendListDict.Count);

        // Send to all reaches only the new friend; then a friend's collection, read-only (no team bonuses); then delete.
        Tab(popup.m_menuButtons, 0);
        var list = (FriendListLayer)popup.m_layers[0];
        // Only Rival2, the newest friend, has had no point yet, so the all-send button is still
        // enabled. After the send, ValidFriendPoints must report that no friend can receive one.
        Assert.True(list.m_allSendButton.Enabled);
        list.onClickAllSendPoint();
        Until(() => !FriendManager.Instance.ValidFriendPoints(), "points sent to all");
        Assert.False(list.m_allSendButton.Enabled);
        Cell<FriendListCell>(list).onClickInfo();
        var collection = GameSession.WaitPopup<CollectionPopup>();
        // The friend's collection opens read-only. Either the selected dragon or some dragon in
        // the table is collected there, and no team-bonus thumbnail is shown.
        Assert.True(collection.isDragonCollect(collection.SelectDragonID) || DragonTable.Datas.Any(d => collection.isDragonCollect(d.id)));
        Assert.All(collection.m_teamBonusThumbnailUIs, t => Assert.False(t.gameObject.activeSelf));
        collection.HideUI();
        // Deletes the first visible friend. The count, and the number in the count label, drop
        // from friends + 2 to friends + 1.
        Cell<FriendListCell>(popup.m_layers[0]).onClickDelete();
        Until(() => FriendManager.Instance.FriendListDict.Count == friends + 1, "friend deleted");
        Assert.Contains((friends + 1).ToString(), popup.m_layers[0].m_countLabel.text);
    }

    [Fact]
    public void Collection_SelectRewardDescAndTeamBonus()
    {
        UI_Singleton<GameLayer>.Instance.onClickCollect();
        var popup = GameSession.WaitPopup<CollectionPopup>();
        int collectable = DragonTable.Datas.Count(d => d.Collection);
        // The completeness label ends with twice the number of collectable dragons: with 30
        // dragons marked Collection it must end "/60)".
        Assert.EndsWith("/" + (collectable * 2) + ")", popup.m_completenessDescLabel.text);
        Assert.True(popup.SelectDragonID > 0);

        // A dragon not collected at +4 yet: its reward is closed, so a tap shows what it would give.
        var cell = popup.GetComponentsInChildren<CollectionCell>().First(c => c.gameObject.activeInHierarchy && popup.GetDragonCollectEnchant(c.Data.id) < 4);
        cell.onClick();
        Assert.Equal(cell.Data.id, popup.SelectDragonID);
        Assert.Equal(CollectionRewardUI.Animation.off, popup.m_rewardEnchant4UI.animation);
        popup.onClickReward4();
        Assert.True(popup.m_rewardDescObject.activeSelf);
        Assert.Equal(LangPack.Get("CollectionRewardEnchant_4"), popup.m_rewardDescLabel.text);

        // A dragon held at +4 (the starter gift) opens its +4 reward: the claim pays diamonds and marks it complete.
        popup.HideUI();
        Gift(MessageTakeType.dragon, 101);
        UI_Singleton<GameLayer>.Instance.onClickCollect();
        popup = GameSession.WaitPopup<CollectionPopup>();
        popup.GetComponentsInChildren<CollectionCell>().First(c => c.Data.id == 101).onClick();
        // On the shared session the reward may already have been claimed by an earlier run. Either
        // way the check after this block expects the complete animation.
        if (!DDUser.Instance.DragonCollects[101].isCompleteReward(4))
        {
            Assert.True(CollectionRewardUI.Animation.on == popup.m_rewardEnchant4UI.animation, "+4 reward open; 101 at +" + DDUser.Instance.DragonCollects[101].Enchant + ", selected " + popup.SelectDragonID);
            long cash = Wealth.Instance.Cash;
            popup.onClickReward4();
            Until(() => DDUser.Instance.DragonCollects[101].isCompleteReward(4), "reward claimed");
            // The claim adds exactly 20 to Cash. The two seconds of frames after it let the
            // reward's animation reach complete.
            Assert.Equal(cash + 20, Wealth.Instance.Cash);
            EngineHost.RunFor(2);
        }
        Assert.Equal(CollectionRewardUI.Animation.complete, popup.m_rewardEnchant4UI.animation);

        // A team-bonus thumbnail opens the list with that bonus marked.
        var thumb = popup.m_teamBonusThumbnailUIs.First(t => t.gameObject.activeSelf);
        thumb.onClick();
        var bonus = GameSession.WaitPopup<TeamBonusPopup>();
        var cells = bonus.GetComponentsInChildren<TeamBonusCell>();
        // One cell per team-buff table row, and exactly one of them is marked: the bonus whose
        // thumbnail was clicked.
        Assert.Equal(TeamBuffTable.Datas.Count, cells.Length);
        Assert.Equal(thumb.m_nameLabel.text, cells.Single(c => c.m_selectObject.activeSelf).m_nameLabel.text);
    }

    // With a ranked match played through the server's own request: tiers follow the rank, each row holds that
    // player's own last result, the history holds the matches stored (no previous season on this server).
    [Fact]
    public void Rankings_ListsLogsHistoryAndTables()
    {
        JSONObject match = null;
        // Plays one ranked match by posting the PvP search request directly with bettingType 0 and
        // value 0. The reply's result.enemyUserId later finds the rival's row.
        DDWWW.Instance.Post(Config.URL_PVP_SEARCH, new Dictionary<string, object> { { "bettingType", 0 }, { "value", 0 } }, (s, d) => match = d);
        Until(() => match != null, "ranked match");
        UI_Singleton<GameLayer>.Instance.onClickRanking();
        var popup = GameSession.WaitPopup<RankingPopup>();
        var colosseum = (RankingColosseumLayer)popup.m_layers[0];
        var rows = RankingManager.Instance.RankingColosseums;
        // Tiers follow rank order: the first row is tier 1 and the last row has the last tier id
        // of TierTable. Four rows is the least the test accepts.
        Assert.True(rows.Count >= 4);
        Assert.Equal(1, rows[0].tier);
        Assert.Equal(TierTable.Datas.Last().id, rows.Last().tier);
        var me = RankingManager.Instance.MyRankingColosseum;
        var rival = rows.First(r => r.userId == match.GetJSONObject("result").GetInt("enemyUserId"));
        // Sorting makes the check hold whoever won: "lose" sorts before "win", so exactly one side
        // must have lost and the other won.
        Assert.Equal(new[] { "lose", "win" }, new[] { me.pvpResult, rival.pvpResult }.OrderBy(r => r));
        Assert.Equal(DDUser.Instance.NickName, colosseum.m_myRankingCell.m_nameLevel.text);
        var first = RankingManager.Instance.RankingColosseums[0];
        Assert.Equal(first.fullName, Cell<RankingCell>(colosseum.m_ListView).m_nameLevel.text);

        Cell<RankingCell>(colosseum.m_ListView).onClickInfo();
        var log = GameSession.WaitPopup<RankingLogPopup>();
        Assert.Equal(first.fullName, log.m_nickNameLabel.text);
        log.HideUI();
        colosseum.onClickMyRank();
        var history = GameSession.WaitPopup<RankingHistoryPopup>();
        // The current-season line contains the score shown in my own ranking row. With no previous
        // season, all six placeholders of PreviousSeasonDesc are "-".
        Assert.Contains(colosseum.m_myRankingCell.m_scoreLabel.text, history.m_currentSeasonLabel.text);
        Assert.Equal(string.Format(LangPack.Get("PreviousSeasonDesc"), "-", "-", "-", "-", "-", "-"), history.m_previousSeasonLabel.text);
        // One history cell per match stored, that is, wins plus losses.
        Assert.Equal(me.winCount + me.loseCount, history.GetComponentsInChildren<RankingHistoryCell>().Length);
        history.HideUI();
        colosseum.onClickRewardInfo();
        var rewards = GameSession.WaitPopup<RankingRewardPopup>();
        // A fifth of a second of frames lets the list build its cells before they are counted.
        EngineHost.RunFor(0.2f);
        Assert.Equal(RankingRewardTable.Datas.Count, rewards.GetComponentsInChildren<RankingRewardCell>().Length);
        rewards.HideUI();
        colosseum.onClickTierInfo();
        var tiers = GameSession.WaitPopup<ColosseumTierInfoPopup>();
        EngineHost.RunFor(0.2f);
        Assert.Equal(TierTable.Datas.Count, tiers.GetComponentsInChildren<ColosseumTierInfoCell>().Length);
        tiers.HideUI();

        // Power: a refresh starts the cool-down.
        Tab(popup.m_tabMenu, 1);
        var power = (RankingPowerLayer)popup.m_layers[1];
        Until(() => power.gameObject.activeSelf && RankingManager.Instance.RankingPowers.Count > 0, "power ranking");
        Assert.True(power.m_updateButton.Enabled);
        power.onClickUpdate();
        // After a refresh the update button stays disabled for the cool-down, so Until waits for
        // it to turn off.
        Until(() => !power.m_updateButton.Enabled, "power refresh cool-down");

        // Tower: rows by score; a row opens the player's tower log.
        Tab(popup.m_tabMenu, 2);
        var tower = (RankingTowerLayer)popup.m_layers[2];
        Until(() => tower.gameObject.activeSelf && RankingManager.Instance.RankingInfinityTowers.Count > 0, "tower ranking");
        var top = RankingManager.Instance.RankingInfinityTowers[0];
        // The top score is shown with group separators: 12345 gives "12,345" under a culture that
        // groups with commas.
        Assert.Equal(((int)top.score).ToString("#,0"), Cell<TowerRakingCell>(tower.m_ListView).m_valueLabel.text);
        Cell<TowerRakingCell>(tower.m_ListView).onClickInfo();
        Assert.Equal(top.fullName, GameSession.WaitPopup<RankingTowerLogPopup>().m_nickNameLabel.text);
    }

    // The colosseum menu, a ranked match replayed from the server's record with emoticons, then a friendly room.
    [Fact]
    public void Colosseum_RandomMatchReplayResultAndFriendlyRoom()
    {
        Stage.EnterColosseum();
        // Waits up to 30 seconds, since entering the colosseum changes the stage before the menu
        // opens.
        var menu = GameSession.WaitPopup<ColosseumMenuPopup>(30);
        menu.onClickRandomMatch();
        GameSession.WaitPopup<BettingEnterPopup>().onClickEnter();
        Until(() => UI_Singleton<PvpUI>.Instance.status == PvpUI.Status.Battle, "matched");
        // The battle runs from the record manager that the match creates, and my side of the
        // record carries my nickname.
        Until(() => BattleStage.Instance.recordManager != null && BattleStage.Instance.currentStatus == BattleStage.Status.PVPBattle, "replay");
        RecordManager record = BattleStage.Instance.recordManager;
        Assert.Equal(DDUser.Instance.NickName, record.playerInfo.nickName);
        // during the match a placed dragon's slot offers no enchant
        var placed = DDUser.Instance.InventoryDatas.Values.First(d => d.Unit && DDUser.Instance.isDispositionDragon(d.Unit)).InventoryCell as InventoryCell;
        placed.onClick();
        Assert.True(placed.IsSelect);
        Assert.False(placed.m_enchantObject.activeSelf);
        placed.onClick();
        Assert.StartsWith("Rival", record.enemyInfo.nickName);

        // Emoticons: mine shows at once, the rival's answer arrives over the socket.
        var emoticons = UI_Singleton<EmoticonUI>.Instance;
        Assert.True(emoticons.m_thumbnailObject.activeSelf);
        // Includes inactive cells, so emoticon 1 can be found even when its cell is hidden. My
        // emoticon shows at once; the rival's has up to 10 seconds to arrive.
        emoticons.GetComponentsInChildren<EmoticonCell>(true).First(c => c.EmoticonID == 1).onClick();
        Assert.Equal(EmoticonUI.Status.Show, emoticons.status);
        Assert.True(emoticons.m_mySpines[0].gameObject.activeSelf);
        Until(() => emoticons.m_enemySpines[0].gameObject.activeSelf, "rival's emoticon", 10);

        var result = GameSession.WaitPopup<ColosseumResultPopup>(120);
        var info = record.resultInfo;
        // A win adds 20 to the score and a loss takes 10, but not below 0. A loss from 6 ends at
        // 0, and a win from 100 ends at 120.
        Assert.Equal(info.pvpResult == PVPResult.win ? info.prevScore + 20 : Math.Max(0, info.prevScore - 10), info.currentScore);
        Assert.Equal(string.Format(LangPack.Get("Score"), info.prevScore), result.m_rankPreScoreLabel.text);
        result.onClickToMain();
        menu = GameSession.WaitPopup<ColosseumMenuPopup>();

        // Friendly: a room is created and cancelled, and a friend can't join its code; joining the friend's room replays without points.
        int friendId;
        // SecondPlayer returns a function that sends a request to the given address with the given
        // JSON body as another account, and puts that account's id in friendId.
        var friend = GameSession.SecondPlayer("joined-friend", out friendId);
        menu.onClickFriendlyMatch();
        Assert.True(menu.m_friendlyObject.activeSelf);
        menu.onClickCreateRoom();
        Until(() => UI_Singleton<PvpUI>.Instance.m_roomObject.activeSelf, "room open");
        // The room's id is the creator's user id. After the cancel, Until waits until no loading
        // indicator is left.
        Assert.Equal(DDUser.Instance.UserID.ToString(), UI_Singleton<PvpUI>.Instance.m_roomIdLabel.text);
        UI_Singleton<PvpUI>.Instance.onClickCancelRoom();
        Until(() => !PopupUI.popupStack.Any(p => p is CommonIndicatorPopup), "room closed");
        // Joining the cancelled room fails with success 0. The friend then opens a room of its
        // own, whose id is the friend's id.
        Assert.Equal(0, friend(Config.URL_PVP_JOIN_ROOM, "{\"roomId\":\"" + DDUser.Instance.UserID + "\"}").GetInt("success"));
        Assert.Equal(friendId.ToString(), friend(Config.URL_PVP_CREATE_ROOM, "{}").GetJSONObject("result").GetString("roomId"));
        menu = GameSession.WaitPopup<ColosseumMenuPopup>();
        menu.onClickJoinRoom();
        var join = GameSession.WaitPopup<ColosseumJoinPopup>();
        // Joins the friend's room by typing its id into the join popup.
        join.GetComponentInChildren<UIInput>().value = friendId.ToString();
        join.onClick();
        GameSession.WaitPopup<ColosseumFriendlyResultPopup>(120).onClickToMain();
        GameSession.WaitPopup<ColosseumMenuPopup>().onClickRanking();
        GameSession.WaitPopup<RankingPopup>();
        // The friendly match must leave the ranked score where the ranked result left it.
        Assert.Equal(info.currentScore, RankingManager.Instance.MyRankingColosseum.pvpPoint);
        Home();
        // Home leaves the colosseum, so the PvP screen must be back to status None.
        Assert.Equal(PvpUI.Status.None, UI_Singleton<PvpUI>.Instance.status);
    }

    // A friend joins the room the game created; the creator is told over the socket and plays the same friendly match.
    [Fact]
    public void Colosseum_RoomCreatorPlaysWhenFriendJoins()
    {
        int friendId;
        var friend = GameSession.SecondPlayer("room-friend", out friendId);
        Stage.EnterColosseum();
        var menu = GameSession.WaitPopup<ColosseumMenuPopup>(30);
        menu.onClickFriendlyMatch();
        menu.onClickCreateRoom();
        Until(() => UI_Singleton<PvpUI>.Instance.m_roomObject.activeSelf, "room open");
        // The friend joins with the id shown in the creator's room label. The reply names the
        // creator as the enemy.
        JSONObject joined = friend(Config.URL_PVP_JOIN_ROOM, "{\"roomId\":\"" + UI_Singleton<PvpUI>.Instance.m_roomIdLabel.text + "\"}");
        Assert.Equal(DDUser.Instance.UserID, joined.GetJSONObject("result").GetInt("enemyUserId"));
        Until(() => UI_Singleton<PvpUI>.Instance.status == PvpUI.Status.Battle, "the creator matched");
        // Once matched, the room panel closes, and the creator's battle record names the friend as
        // the enemy.
        Assert.False(UI_Singleton<PvpUI>.Instance.m_roomObject.activeSelf);
        Assert.Equal(friendId, BattleStage.Instance.recordManager.EnemyUserID);
        GameSession.WaitPopup<ColosseumFriendlyResultPopup>(120).onClickToMain();
        GameSession.WaitPopup<ColosseumMenuPopup>();
    }

    // A gold bet's stake is taken when the match starts; won, it pays its bonus and the result shows it; lost
    // (a lone weak dragon on team preset 3 against the rival's two), the result shows the lost panel.
    [Fact]
    public void Colosseum_BetWonPaysBonusLostShowsLostPanel()
    {
        // Remembers the active team preset so the finally block can restore it.
        // DragonSlotQuickNumber counts from 1, while Preset takes a zero-based index, hence quick
        // - 1.
        int quick = DDUser.Instance.DragonSlotQuickNumber;
        try
        {
            long gold = Wealth.Instance.Gold;
            var result = Bet();
            Assert.Equal(PVPResult.win, BattleStage.Instance.recordManager.resultInfo.pvpResult);
            Assert.True(result.m_winBettingObject.activeSelf);
            Assert.False(result.m_loseBettingObject.activeSelf);
            Assert.Equal(LangPack.Get("BettingResultDesc_1"), result.m_bettingWinDescLabel.text);
            Assert.Equal("1100", result.m_bettingWinValueLabel.text);
            // The 1000 stake is taken, the won bet pays 1100, and the battle's gold rewards are
            // added. From 5000 gold with 50 reward gold, the balance must be 5150.
            Assert.Equal(gold - 1000 + 1100 + RewardGold(), Wealth.Instance.Gold);
            Home();

            var team = Preset(2);
            // Preset index 2 is the third team. Its first empty slot gets the held dragon with the
            // lowest Power, so exactly one weak dragon is placed.
            team.GetComponentsInChildren<DragonDispositionCell>().First(c => !c.Dragon).onClick();
            team.GetComponentsInChildren<DragonDispositionHoldCell>().Where(c => c.Data != null && c.Data.Unit).OrderBy(c => c.Data.Unit.Power).First().onClick();
            team.onClickDisposition();
            Until(() => DDUser.Instance.GetDispositionDragonCount() == 1, "one dragon placed");
            Home();
            gold = Wealth.Instance.Gold;
            result = Bet();
            Assert.Equal(PVPResult.lose, BattleStage.Instance.recordManager.resultInfo.pvpResult);
            Assert.True(result.m_loseBettingObject.activeSelf);
            Assert.False(result.m_winBettingObject.activeSelf);
            // The lost bet pays nothing back, so only the stake leaves and the battle's gold
            // rewards come in.
            Assert.Equal(gold - 1000 + RewardGold(), Wealth.Instance.Gold);
        }
        finally
        {
            Home();
            Preset(quick - 1);
            Home();
        }
    }

    /// <summary>
    /// Enters the colosseum, starts a random match with the gold bet instead of a plain enter, and
    /// waits up to 120 seconds for the result.
    /// </summary>
    static ColosseumResultPopup Bet()
    {
        Stage.EnterColosseum();
        GameSession.WaitPopup<ColosseumMenuPopup>(30).onClickRandomMatch();
        GameSession.WaitPopup<BettingEnterPopup>().onClickBetGold();
        return GameSession.WaitPopup<ColosseumResultPopup>(120);
    }

    /// <summary>
    /// Sums the result's rewards of type 0, which the gold checks above add to the expected
    /// balance.
    /// </summary>
    static int RewardGold() { return BattleStage.Instance.recordManager.resultInfo.rewardInfos.Where(r => r.rewardType == 0).Sum(r => r.rewardQuantity); }

    /// <summary>
    /// Opens the team popup and switches its slot menu. Until waits for the account's preset number
    /// (index + 1) and for the loading indicator to close, so the change has been saved before the
    /// popup is returned.
    /// </summary>
    static DragonDispositionPopup Preset(int index)
    {
        UI_Singleton<GameLayer>.Instance.onClickDragonDispositionPopup();
        var team = GameSession.WaitPopup<DragonDispositionPopup>();
        team.m_slotMenu.OnChange(index);
        Until(() => DDUser.Instance.DragonSlotQuickNumber == index + 1 && !PopupUI.popupStack.Any(p => p is CommonIndicatorPopup), "team preset");
        return team;
    }

    [Fact]
    public void GoldDungeon_RunToGameOverThenBuyTicket()
    {
        // Stage 2001 opens the gold dungeon menu. It must show one ticket, and buying another
        // while one is left gives the exception message.
        Stage.ChangeStage(2001);
        var menu = GameSession.WaitPopup<GoldDungeonMenuPopup>(30);
        Assert.Equal(string.Format(LangPack.Get("GoldDungeonTicketFormat"), 1), menu.m_ticketValueLabel.text);
        menu.onClickPlus();
        Assert.Equal(LangPack.Get("BuyTicketExceptionDesc"), ((CommonMessagePopup)GameSession.Top).m_label.text);
        GameSession.Top.HideUI();

        long gold = Wealth.Instance.Gold;
        menu.onClickStart();
        // Starting the run spends the ticket. The run then has up to 600 seconds to reach the
        // result.
        Until(() => Wealth.Instance.GoldDungeonTicket == 0, "ticket used");
        var result = GameSession.WaitPopup<GoldDungeonResultPopup>(600);
        // The wave label is the final wave followed by M: wave 12 gives "12M".
        Assert.Equal(string.Format("{0}M", BattleStage.Instance.wave), result.m_waveValueLabel.text);
        // no stage quest is given or paid in the dungeon: the run paid what the result shows
        Assert.Empty(DDUser.Instance.Quests);
        // With no quest paid, the gold gained equals the total that StageRewardManager counted for
        // the run.
        Assert.Equal(gold + StageRewardManager.Instance.TotalGold, Wealth.Instance.Gold);
        result.onClickMain();
        menu = GameSession.WaitPopup<GoldDungeonMenuPopup>();

        // Out of tickets: start offers one for diamonds.
        long diamonds = Wealth.Instance.Cash;
        menu.onClickStart();
        // With no tickets, start asks to buy one. The confirm costs goldStageRefreshCost diamonds
        // and brings the count back to one.
        GameSession.WaitPopup<CommonDiamondConfirmPopup>().onClickCofirm();
        Until(() => Wealth.Instance.GoldDungeonTicket == 1, "ticket bought");
        Assert.Equal(diamonds - Wealth.Instance.goldStageRefreshCost, Wealth.Instance.Cash);
        Assert.Equal(string.Format(LangPack.Get("GoldDungeonTicketFormat"), 1), menu.m_ticketValueLabel.text);
    }

    [Fact]
    public void InfinityTower_RunShowsScore()
    {
        // Stage 3001 opens the infinity tower menu, whose start floor is the account's
        // infiniteTowerWave.
        Stage.ChangeStage(3001);
        var menu = GameSession.WaitPopup<InfinityTowerMenuPopup>(30);
        Assert.Equal(string.Format(LangPack.Get("InfinityTowerStartFloor"), DDUser.Instance.infiniteTowerWave), menu.m_startFloorLabel.text);
        menu.onClickStart();
        var result = GameSession.WaitPopup<InfinityTowerResultPopup>(600);
        Assert.Equal(BattleStage.Instance.wave.ToString(), result.m_waveValueLabel.text);
        // int.Parse throws unless the label is a plain integer. The same score must then be stored
        // as my tower ranking.
        int score = int.Parse(result.m_gainScoreLabel.text);
        Assert.True(score > 0);
        result.onClickRanking();
        var ranking = GameSession.WaitPopup<RankingPopup>();
        Tab(ranking.m_tabMenu, 2);
        Until(() => RankingManager.Instance.MyRankingInfinityTower != null, "my tower row");
        Assert.Equal(score, (int)RankingManager.Instance.MyRankingInfinityTower.score);
    }

    [Fact]
    public void StageEnterNotice_OnEncounterStage()
    {
        StageData encounter = StageTable.Datas.First(s => s.UseElemental != Elemental.None);
        Stage.ChangeStage(encounter.id);
        var notice = GameSession.WaitPopup<StageEnterPopup>();
        Assert.Equal(encounter.descript, notice.m_descLabel.text);
        // The icon name is built from the element's name in lower case: an element named X gives
        // "attribute_x_on".
        Assert.Equal("attribute_" + encounter.UseElemental.ToString().ToLower() + "_on", notice.m_iconSprite.spriteName);
    }

    // The HUD's setting button, the switches, the language tabs and the account record.
    [Fact]
    public void Settings_SwitchesLanguageAndRecord()
    {
        // Taps the HUD object named Setting. Tap returns false when no such object can be tapped.
        Assert.True(Program.Tap("Setting"), "setting button in the HUD menu");
        var popup = GameSession.WaitPopup<SettingPopup>();
        bool music = PlayerPrefsManager.IsOnMusic();
        popup.m_bgmButton.onClick();
        Assert.NotEqual(music, PlayerPrefsManager.IsOnMusic());
        bool sfx = PlayerPrefsManager.IsOnSFX();
        popup.m_effectButton.onClick();
        Assert.NotEqual(sfx, PlayerPrefsManager.IsOnSFX());
        popup.m_autoOffButton.onClick();
        // The stored value mirrors the screen's sleep timeout after the click: 1 when it is
        // NeverSleep, else 0.
        Assert.Equal(Screen.sleepTimeout == SleepTimeout.NeverSleep ? 1 : 0, PlayerPrefs.GetInt(SettingPopup.SAVE_SLEEP_TIMEOUT_KEY));
        bool push = PlayerPrefsManager.IsOnServerPush();
        popup.m_pushbutton.onClick();
        Assert.NotEqual(push, PlayerPrefsManager.IsOnServerPush());
        bool sleep = DDUser.IsSleepMode;
        popup.m_sleepButton.onClick();
        Assert.NotEqual(sleep, DDUser.IsSleepMode);
        // The second click turns sleep mode back, so the shared account is not left sleeping.
        popup.m_sleepButton.onClick();

        // Language: the labels below the UI root relabel from the reloaded table.
        EngineHost.RunFor(0.2f);
        var label = popup.GetComponentInChildren<LangPackUI>();
        string before = label.GetComponent<UILabel>().text;
        Assert.Equal(LangPack.Get("Setting"), before);
        int lang = (int)LangPack.langCode;
        // Picks the other language: from Korean to English, from any other language to Korean. The
        // button index equals the language's enum value.
        int other = lang == (int)LangPack.LangType.KOR ? (int)LangPack.LangType.ENG : (int)LangPack.LangType.KOR;
        Tab(popup.m_langButtons, other);
        Assert.Equal(other, (int)LangPack.langCode);
        Assert.NotEqual(before, label.GetComponent<UILabel>().text);
        // Switching back must give the same text, so relabeling works both ways.
        Tab(popup.m_langButtons, lang);
        Assert.Equal(before, label.GetComponent<UILabel>().text);

        popup.onClickAccount();
        var info = GameSession.WaitPopup<PlayerInfoPopup>();
        Assert.Equal(DDUser.Instance.NickName, info.m_nameLabel.text);
        // The first record label shows the total wave reached, from CurrentStageWave.
        Assert.Equal(string.Format(LangPack.Get("Record_totalWave"), DDUser.Instance.CurrentStageWave), info.m_recordLabels[0].text);
    }

    // Logout keeps the account (touch to start signs in again) and the choices made in the settings (Korean,
    // push off); reset deletes it (a new nickname is asked).
    [Fact]
    public void Settings_LogoutThenReset()
    {
        string name = DDUser.Instance.NickName;
        Assert.True(Program.Tap("Setting"));
        var setting = GameSession.WaitPopup<SettingPopup>();
        // Korean and push off are the choices the sign-in after logout must keep. Until waits for
        // the settings popup to be on top again, so the save has finished.
        Tab(setting.m_langButtons, (int)LangPack.LangType.KOR);
        if (PlayerPrefsManager.IsOnServerPush()) setting.m_pushbutton.onClick();
        Until(() => GameSession.Top == setting, "choices saved");
        setting.onClickLogout();
        GameSession.WaitPopup<CommonConfirmPopup>().OnClickOK();
        Until(() => GameSession.Find<TitleUI>() != null && DDWWW.Instance.isLoading, "back at the title");
        // Logout removes the saved platform id, yet the later sign-in still reaches the same
        // nickname.
        Assert.False(PlayerPrefs.HasKey("SavePlatformIDKey"));
        // One second of frames lets the title settle before its login button is clicked.
        EngineHost.RunFor(1);
        GameSession.Find<TitleUI>().onClickGoogleLogin();
        Until(() => !DDWWW.Instance.isLoading, "signed in again", 60);
        Assert.Equal(name, DDUser.Instance.NickName);
        Assert.Equal(LangPack.LangType.KOR, LangPack.langType);
        Assert.False(PlayerPrefsManager.IsOnServerPush());

        // Setting is tapped only after the title has gone.
        Until(() => GameSession.Find<TitleUI>() == null, "the title slid away");
        Assert.True(Program.Tap("Setting"));
        GameSession.WaitPopup<SettingPopup>().onClickReset();
        GameSession.WaitPopup<CommonConfirmPopup>().OnClickOK();
        Until(() => GameSession.Find<TitleUI>() != null && DDWWW.Instance.isLoading, "back at the title after reset");
        EngineHost.RunFor(1);
        GameSession.Find<TitleUI>().onClickGoogleLogin();
        // Reset makes the login ask for a nickname. The old name is reused, and the new account
        // starts at wave 0.
        var nickname = GameSession.WaitPopup<NicknamePopup>(30);
        nickname.m_input.value = name;
        nickname.onClickConfirm();
        Until(() => !DDWWW.Instance.isLoading, "new account in the game", 120);
        Assert.Equal(0, DDUser.Instance.CurrentStageWave);
    }

    // Waits for what the tutorial step shows, then taps it: a guided step's target (after a tap beside it and the back key,
    // which change nothing), the description's button, else the text (a tap anywhere).
    static void TutorialStep(TutorialTouchGuidePopup popup, int step)
    {
        // The step's type from the tutorial table decides which object must appear and what is
        // tapped.
        TutorialData.Type type = TutorialTable.GetData(step).type;
        bool guided = type == TutorialData.Type.TutorialBox || type == TutorialData.Type.TouchGuide;
        GameObject shown = guided ? popup.m_guideObject : type == TutorialData.Type.DescPopup ? popup.m_descObject : popup.m_textBoxObject;
        // Waits until the tutorial is on this step, the chosen object shows, and the next arrow
        // shows exactly when the step is of type Text.
        Until(() => TutorialManager.Instance.CurrentTutorialID == step && shown.activeSelf && popup.m_nextObject.activeSelf == (type == TutorialData.Type.Text),
            "tutorial step " + step, 60);
        if (guided)
        {
            // A tap beside the target and the back key must leave the same step shown, with the
            // popup still on the stack.
            Assert.True(Program.Tap("Btn_onClickEmpty"));
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.RunFor(0.2f);
            Assert.True(TutorialManager.Instance.CurrentTutorialID == step && shown.activeSelf && PopupUI.popupStack.Contains(popup), "step " + step + " moved");
        }
        // A text step is passed by tapping the empty area. Any other step is passed by tapping the
        // shown object by its name.
        Assert.True(Program.Tap(shown == popup.m_textBoxObject ? "Btn_onClickEmpty" : shown.name));
    }

    // A new account on a server that starts the tutorial is led through every step by its guide (the game's own
    // notices closed), to the completion popup and attendance; signing in again shows no tutorial.
    [Fact]
    public void Tutorial_NewAccountToTheEnd()
    {
        int port;
        // Starts a second server and gets its port. The finally block kills it and restores the
        // base address.
        var server = GameSession.StartServer("", out port);
        string url = Config.BASE_URL;
        try
        {
            DDUser.Logout();
            Until(() => GameSession.Find<TitleUI>() != null, "title");
            EngineHost.RunFor(1);
            // The address is changed only after logout has reached the title, so the next login
            // creates the account on the new server.
            Config.BASE_URL = "http://127.0.0.1:" + port + "/";
            GameSession.Find<TitleUI>().onClickGoogleLogin();
            var nickname = GameSession.WaitPopup<NicknamePopup>(30);
            nickname.m_input.value = "Pupil";
            nickname.onClickConfirm();
            var popup = GameSession.WaitPopup<TutorialTouchGuidePopup>(120);
            // Walks every step id below END_TUTORIAL_ID. Steps 36 and 38 first close the popup the
            // game opens there (the stage-enter notice, the colosseum result).
            for (int step = 1; step < TutorialManager.END_TUTORIAL_ID; step++)
            {
                if (step == 12) continue;   // the placed dragon fights until the stage ends
                if (step == 36) GameSession.WaitPopup<StageEnterPopup>().OnClickCancel();
                if (step == 38) GameSession.WaitPopup<ColosseumResultPopup>(60).onClickToMain();
                TutorialStep(popup, step);
            }
            var done = GameSession.WaitPopup<TutorialCompletePopup>();
            // After the last step the tutorial id is -1. Closing the completion popup leads to
            // attendance.
            Assert.Equal(-1, TutorialManager.Instance.CurrentTutorialID);
            done.onClickClose();
            GameSession.WaitPopup<AttendancePopup>();

            // Going back to the title and entering again must bring no tutorial, since the id
            // stays -1.
            DDUser.GoTitle();
            GameSession.Current.EnterGame();
            EngineHost.RunFor(2);
            Assert.Equal(-1, TutorialManager.Instance.CurrentTutorialID);
            Assert.DoesNotContain(PopupUI.popupStack, p => p is TutorialTouchGuidePopup);
        }
        finally
        {
            Config.BASE_URL = url;
            server.Kill();
            DDUser.GoTitle();
        }
        // Enters the game again on the restored address, so the next test finds the shared session
        // in play.
        GameSession.Current.EnterGame();
    }
}

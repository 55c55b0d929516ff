using System.IO;
using System.Linq;
using Lorneren;
using UnityEngine;
using Xunit;

[Collection("game")]
public class StartupTests
{
    readonly GameSession m_game;
    public StartupTests(GameSession game) { m_game = game; }

    static void Tap(Component popup, string button)
    {
        EventDelegate.Execute(popup.GetComponentsInChildren<UIButton>().First(b => b.name == button).onClick);
    }

    static bool SocketUp { get { return DDWebSocket.status == DDWebSocket.Status.Connect && DDWebSocket.Instance.socket.IsAlive; } }

    // Splash → title → sign-in → static data → socket → player data → battle.
    [Fact]
    public void SplashToBattle()
    {
        m_game.EnterGame();
        Assert.Null(GameSession.Find<SplashUI>());
        Assert.True(UI_Singleton<GameLayer>.Instance.gameObject.activeInHierarchy);
        Assert.Equal(DDUser.Instance.CurrentStageID, BattleStage.Instance.stageData.id);
        Assert.True(DDUser.Instance.NickName.Length > 0);
        // the static tables came from the server's files into the cache, and the first run chose the device's language
        Assert.True(File.Exists(Application.temporaryCachePath + "/Assets/Item"));
        Assert.True(ItemTable.Datas.Count > 0 && EKSkillTable.skillDatas.Count > 0);
        Assert.True(PlayerPrefs.HasKey(TitleUI.DEFAULT_SEARCH_SYSTEM_LANG));
        Assert.Equal(LangPack.LangType.ENG, LangPack.langType);
        Assert.True(SocketUp);
        // the team the server holds fights the stage's monsters
        Assert.True(EngineHost.RunUntil(() => BattleStage.Instance.playerUnits.Count > 0 && BattleStage.Instance.enemyUnits.Count > 0, 20));
        Assert.All(BattleStage.Instance.playerUnits.Values, u => Assert.True(DDUser.Instance.isDispositionDragon(u.unit)));
    }

    // An expired session signs in again unseen; an expired session with a request waiting, or a
    // lost connection, asks to quit or reconnect; reconnecting goes back to the title, which offers touch-to-start.
    [Fact]
    public void SessionRecovery()
    {
        m_game.EnterGame();
        var layer = UI_Singleton<GameLayer>.Instance;
        int team = DDUser.Instance.DispositionDragons.Count;
        PlayerPrefsManager.SetCookieInfo("SESSION=expired");
        layer.onClickRanking();
        Assert.True(EngineHost.RunUntil(() => PlayerPrefsManager.GetCookieInfo() != "SESSION=expired" && !BattleStage.Instance.isPause, 20));
        Assert.False(DDUser.isShowReconnectPopup);
        PopupUI.HideAllPopup();

        PlayerPrefsManager.SetCookieInfo("SESSION=expired");
        layer.onClickRanking();
        layer.onClickRanking();
        var popup = GameSession.WaitPopup<CommonConfirmPopup>();
        Assert.Equal(LangPack.Get("ServerDisconnected"), popup.m_descLabel.text);
        Assert.True(BattleStage.Instance.isPause);
        Back();
        Assert.Same(popup, GameSession.Top);
        Tap(popup, "OkObject");   // quit
        Assert.True(EngineHost.QuitRequested);
        EngineHost.QuitRequested = false;

        string url = Config.BASE_URL;
        Config.BASE_URL = "http://127.0.0.1:1/";
        layer.onClickRanking();
        popup = GameSession.WaitPopup<CommonConfirmPopup>();
        Config.BASE_URL = url;
        Assert.Equal(LangPack.Get("Reconnect"), popup.m_noLabel.text);
        Tap(popup, "NoObject");
        Assert.True(EngineHost.RunUntil(() => GameSession.Find<TitleUI>() != null, 10));
        var title = GameSession.Find<TitleUI>();
        EngineHost.RunFor(1);
        Assert.True(title.m_touchObject.activeSelf);
        Assert.False(title.m_loginMenuObject.activeSelf);
        Assert.True(title.m_googleLoginObject.activeSelf);
        Assert.False(title.m_appleLoginObject.activeSelf);
        Assert.Equal("VER." + Config.CURRENT_GAME_VERSION, title.m_versionLabel.text);
        Assert.Equal(team, BattleStage.Instance.playerUnits.Count);   // the saved team stands on the title stage
        title.onClick();   // touch to start
        Assert.True(EngineHost.RunUntil(() => !SA.Common.Pattern.Singleton<DDWWW>.Instance.isLoading && SocketUp && !BattleStage.Instance.isPause, 120));
    }

    // After logging out, a new Facebook account must name itself (an empty or taken name is refused), as must a guest
    // on an iPhone; signing in with Google again finds the old account and goes straight into the game.
    [Fact]
    public void NewAccountNamesItself()
    {
        m_game.EnterGame();
        string oldName = DDUser.Instance.NickName;
        ((SettingPopup)PopupUI.ShowPopup(PopupType.SettingPopup)).onClickLogout();
        Tap(GameSession.WaitPopup<CommonConfirmPopup>(), "OkObject");
        Assert.True(EngineHost.RunUntil(() => GameSession.Find<TitleUI>() != null, 10));
        var title = GameSession.Find<TitleUI>();
        EngineHost.RunFor(1);
        Assert.True(title.m_loginMenuObject.activeSelf);
        title.onClickFacebookLogin();
        var nickname = GameSession.WaitPopup<NicknamePopup>(30);
        nickname.m_input.value = "  ";
        nickname.onClickConfirm();
        Assert.Equal(LangPack.Get("NicknameEmpty"), nickname.m_warnLabel.text);
        nickname.m_input.value = oldName;
        nickname.onClickConfirm();
        GameSession.WaitPopup<CommonMessagePopup>();
        Assert.Contains(nickname, PopupUI.popupStack);
        nickname.m_input.value = "Second";
        nickname.onClickConfirm();
        Assert.True(EngineHost.RunUntil(() => !SA.Common.Pattern.Singleton<DDWWW>.Instance.isLoading, 120));
        Assert.Equal("Second", DDUser.Instance.NickName);
        Assert.Equal("facebook", PlayerPrefs.GetString(DDUser.SAVE_PLATFORMTYPE_KEY));

        // an iPhone's title offers Apple, and guest sign-in once the server allows it for this version
        DDUser.Logout();
        EngineHost.Platform = RuntimePlatform.IPhonePlayer;
        try
        {
            Assert.True(EngineHost.RunUntil(() => GameSession.Find<TitleUI>() != null && GameSession.Find<TitleUI>() != title, 10));
            title = GameSession.Find<TitleUI>();
            Assert.True(EngineHost.RunUntil(() => title.m_versionLabel.text.Length > 0 && title.m_guestLoginObject.activeSelf, 10));
            Assert.True(title.m_appleLoginObject.activeSelf);
            Assert.False(title.m_googleLoginObject.activeSelf);
            title.onClickGuestLogin();
            GameSession.WaitPopup<NicknamePopup>(30).m_input.value = "Guest";
            ((NicknamePopup)GameSession.Top).onClickConfirm();
            Assert.True(EngineHost.RunUntil(() => !SA.Common.Pattern.Singleton<DDWWW>.Instance.isLoading, 120));
            Assert.Equal("guest", PlayerPrefs.GetString(DDUser.SAVE_PLATFORMTYPE_KEY));
        }
        finally
        {
            EngineHost.Platform = RuntimePlatform.Android;
        }

        DDUser.Logout();
        Assert.True(EngineHost.RunUntil(() => GameSession.Find<TitleUI>() != null && GameSession.Find<TitleUI>() != title, 10));
        EngineHost.RunFor(1);
        GameSession.Find<TitleUI>().onClickGoogleLogin();
        Assert.True(EngineHost.RunUntil(() => !SA.Common.Pattern.Singleton<DDWWW>.Instance.isLoading, 120));
        Assert.Equal(oldName, DDUser.Instance.NickName);
    }

    // A server that wants a newer client answers the login with "update"; the popup sends the player to the store.
    [Fact]
    public void OldClientIsToldToUpdate()
    {
        m_game.EnterGame();
        int port;
        var server = GameSession.StartServer("--version 9.9.9", out port);
        string url = Config.BASE_URL;
        try
        {
            DDUser.GoTitle();
            EngineHost.RunFor(1);
            Config.BASE_URL = "http://127.0.0.1:" + port + "/";
            GameSession.Find<TitleUI>().onClick();
            var popup = GameSession.WaitPopup<CommonConfirmPopup>(20);
            Assert.Equal(LangPack.Get("AlertUpdateDesc"), popup.m_descLabel.text);
            Tap(popup, "OkObject");
            Assert.Contains(LangPack.Get("UpdateMarketUrlAndroid"), EngineHost.OpenedUrls);
        }
        finally
        {
            Config.BASE_URL = url;
            server.Kill();
        }
        DDUser.GoTitle();
        EngineHost.RunFor(1);
        m_game.EnterGame();
    }

    // Leaving the app drops the socket; coming back checks the session and rebuilds the socket. A session that
    // expired meanwhile is signed in again first.
    [Fact]
    public void PauseAndResume()
    {
        m_game.EnterGame();
        EngineHost.SendApplicationPause(true);
        Assert.Equal(DDWebSocket.Status.None, DDWebSocket.status);
        Assert.True(EngineHost.RunUntil(() => !DDWebSocket.Instance.socket.IsAlive, 5));
        EngineHost.SendApplicationPause(false);
        Assert.True(EngineHost.RunUntil(() => SocketUp, 10));

        EngineHost.SendApplicationPause(true);
        PlayerPrefsManager.SetCookieInfo("SESSION=expired");
        EngineHost.SendApplicationPause(false);
        Assert.True(EngineHost.RunUntil(() => SocketUp && PlayerPrefsManager.GetCookieInfo() != "SESSION=expired" && !BattleStage.Instance.isPause, 10));
    }

    static void Back()
    {
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.RunFor(0.2f);
    }

    // The back key closes the top popup, else asks to quit; quitting drops the socket first.
    [Fact]
    public void BackKey()
    {
        m_game.EnterGame();
        EngineHost.RunFor(2);   // the popups shown on entering (attendance) come up, then go
        PopupUI.HideAllPopup();
        UI_Singleton<GameLayer>.Instance.onClickCalendar();
        var calendar = GameSession.WaitPopup<CalendarPopup>();
        Back();
        Assert.DoesNotContain(calendar, PopupUI.popupStack);
        Back();
        GameSession.WaitPopup<QuitPopup>();
        Back();
        Assert.Empty(PopupUI.popupStack);
        Back();
        Tap(GameSession.WaitPopup<QuitPopup>(), "OkButton");
        Assert.True(EngineHost.QuitRequested);
        Assert.Equal(DDWebSocket.Status.None, DDWebSocket.status);
        EngineHost.QuitRequested = false;
        EngineHost.SendApplicationPause(false);
        Assert.True(EngineHost.RunUntil(() => SocketUp, 10));
    }

    // A socket that drops after login is rebuilt five seconds later and logs in again.
    [Fact]
    public void SocketReconnects()
    {
        m_game.EnterGame();
        DDWebSocket.Instance.socket.Close();
        Assert.True(EngineHost.RunUntil(() => DDWebSocket.status == DDWebSocket.Status.Reconnecting, 2));
        EngineHost.RunFor(4);
        Assert.False(DDWebSocket.Instance.socket.IsAlive);
        Assert.True(EngineHost.RunUntil(() => SocketUp, 15));
    }
}

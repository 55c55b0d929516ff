using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Lorneren;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One game for the whole run, as the program joins it: the server stand-in on a loopback port, the host example's
// scenes, a fresh device (so a new account), signed in through the title screen and into the battle.
public class GameSession : IDisposable
{
    public static GameSession Current;
    readonly Process m_server;

    static string SourceDir([System.Runtime.CompilerServices.CallerFilePath] string path = "") { return Path.GetDirectoryName(path); }

    public GameSession()
    {
        EngineHost.ResourcesRoot = Path.GetFullPath(Path.Combine(SourceDir(), "../../Resources"));
        int port;
        m_server = StartServer("--tutorial -1", out port);
        Environment.SetEnvironmentVariable("GAME_SERVER_PORT", port.ToString());
        EngineHost.DataRoot = Path.Combine(Path.GetTempPath(), "game-tests-" + port);
        EngineHost.DeviceId = "test-device-" + port;
        EngineHost.LogToConsole = false;
        EngineHost.Speed = 8;
        Program.RegisterScenes();
        SceneManager.LoadScene("Splash");
        Current = this;
    }

    // Starts the server stand-in on a free loopback port (extra arguments after the usual ones) and waits until it says it
    // listens (a connection that arrives while .NET's HttpListener starts can crash it, so there is no probing).
    public static Process StartServer(string args, out int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // Beside the tests when built with --artifacts-path, else in the server's own bin folder.
        string server = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../GameServer/debug/GameServer.dll"));
        if (!File.Exists(server))
            server = Path.Combine(Path.GetDirectoryName(EngineHost.ResourcesRoot), "stubs/GameServer/bin/Debug/net10.0/GameServer.dll");
        var listening = new System.Threading.ManualResetEventSlim();
        var process = new Process { StartInfo = new ProcessStartInfo("dotnet", "\"" + server + "\" --port " + port + " --resources \"" + EngineHost.ResourcesRoot + "\" " + args)
            { UseShellExecute = false, RedirectStandardOutput = true } };
        process.OutputDataReceived += (sender, e) => { if (e.Data == null) return; Console.WriteLine(e.Data); if (e.Data.StartsWith("GameServer listening")) listening.Set(); };
        process.Start();
        process.BeginOutputReadLine();
        Assert.True(listening.Wait(TimeSpan.FromSeconds(60)), "the server stand-in never listened");
        return process;
    }

    // A second player on the same server, signed in through the server's own requests (a plain JSON body, the reply in
    // the client's envelope): returns its request sender and its user id.
    public static Func<string, string, JSONObject> SecondPlayer(string name, out int id)
    {
        var http = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { CookieContainer = new System.Net.CookieContainer() });
        Func<string, string, JSONObject> post = (url, body) =>
        {
            string reply = http.PostAsync(Config.BASE_URL + url, new System.Net.Http.StringContent(body)).Result.Content.ReadAsStringAsync().Result;
            byte[] plain;
            Aes.Decrypt(Convert.FromBase64String(reply), Aes.Type.Default, out plain);
            return new JSONObject(System.Text.Encoding.UTF8.GetString(plain));
        };
        post(Config.URL_USER_LOGIN, "{\"username\":\"" + name + "\",\"userType\":\"guest\",\"version\":\"" + Config.CURRENT_GAME_VERSION + "\"}");
        id = post(Config.URL_USER_INFO, "{}").GetJSONObject("result").GetJSONObject("user").GetInt("id");
        return post;
    }

    public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    public static PopupUI Top { get { return PopupUI.popupStack.Count > 0 ? PopupUI.popupStack[PopupUI.popupStack.Count - 1] : null; } }

    public static T WaitPopup<T>(float seconds = 10) where T : PopupUI
    {
        Assert.True(EngineHost.RunUntil(() => Top is T, seconds), "no " + typeof(T).Name + " on top; top is " + (Top == null ? "none" : Top.name));
        return (T)Top;
    }

    // Brings the game from the title into the running battle (when it isn't there already), signed in with Google. Out of
    // the battle (a title, or a sign-in or session that an earlier test left half-way or broken, maybe on another
    // account) it signs out first, back to the title.
    public void EnterGame()
    {
        if (BattleStage.HasInstance && BattleStage.Instance.stageData != null && !Singleton<DDWWW>.Instance.isLoading && !BattleStage.Instance.isPause
            && !DDUser.isShowReconnectPopup && DDWebSocket.status == DDWebSocket.Status.Connect) return;
        if (BattleStage.HasInstance)
        {
            EngineHost.RunFor(3);   // what was left going comes to rest first
            DDUser.isShowReconnectPopup = false;
            PopupUI.HideAllPopup();
            DDUser.Logout();
        }
        Assert.True(EngineHost.RunUntil(() => Find<TitleUI>() != null, 20), "Lobby never opened");
        EngineHost.RunFor(3);   // lets a closed socket's last events drain before the next sign-in
        Find<TitleUI>().onClickGoogleLogin();
        Assert.True(EngineHost.RunUntil(() => Top is NicknamePopup || !Singleton<DDWWW>.Instance.isLoading, 60), "no sign-in");
        var nickname = Top as NicknamePopup;   // a new account names itself
        if (nickname != null) { nickname.m_input.value = "Tester"; nickname.onClickConfirm(); }
        Assert.True(EngineHost.RunUntil(() => !Singleton<DDWWW>.Instance.isLoading, 120), "the game never started; " + EngineHost.Errors.LastOrDefault() + ", socket " + DDWebSocket.status + ", top " + Top);
        Assert.True(EngineHost.RunUntil(() => Find<TitleUI>() == null, 5), "the title never slid away");
    }

    public void Dispose()
    {
        EngineHost.SendApplicationQuit();
        if (!m_server.HasExited) m_server.Kill();
    }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<GameSession> { }

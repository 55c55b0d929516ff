// The host example: does Unity's part for the game's scripts. It registers the "Splash" and "Lobby" scenes
// (their root objects come from the view prefabs in Resources/Scene), loads "Splash", steps frames and feeds
// taps as NGUI would call the buttons' handlers. `--script` runs a fixed session and prints what it saw.
using System;
using System.Collections.Generic;
using System.Linq;
using Lorneren;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    // Root objects of the Lobby scene, in the order Unity would wake them.
    static readonly string[] LobbyObjects = { "UIManager", "FollowUIManager", "GainEffectManager", "BattleStage", "GameLayer", "TitleUI", "StageUI", "InventoryUI",
        "QuickSlotUI", "PvpUI", "ChatUI", "QuestUI", "SoundManager" };

    public static void RegisterScenes()
    {
        EngineHost.Platform = RuntimePlatform.Android;
        EngineHost.RegisterScene("Splash", () => Spawn("Splash"));
        EngineHost.RegisterScene("Lobby", () => { foreach (var name in LobbyObjects) Spawn(name); });
    }

    static void Spawn(string name)
    {
        var prefab = Resources.Load<GameObject>("Scene/" + name);
        var obj = prefab != null ? UnityEngine.Object.Instantiate(prefab) : null;
        if (obj == null) { Debug.LogWarning("Host: no view prefab Scene/" + name); return; }
        obj.name = name;
    }

    public static int Main(string[] args)
    {
        RegisterScenes();
        SceneManager.LoadScene("Splash");
        try
        {
            return args.Contains("--script") ? Script() : Interactive();
        }
        finally
        {
            EngineHost.SendApplicationQuit();
        }
    }

    static void Fail(string why) { throw new Exception(why); }

    // What a player sees and touches: the top popup, with the tutorial's guide in front of it while it is open; with no popup,
    // the title or (none here) the HUD below the popups.
    static List<Component> Layers()
    {
        var layers = new List<Component>(PopupUI.popupStack.OfType<TutorialTouchGuidePopup>());
        var top = PopupUI.popupStack.LastOrDefault() ?? (Component)UnityEngine.Object.FindObjectOfType<TitleUI>();
        if (top != null && !layers.Contains(top)) layers.Add(top);
        return layers;
    }

    static IEnumerable<T> OnScreen<T>() where T : Component
    {
        var layers = Layers();
        if (layers.Count > 0) return layers.SelectMany(l => l.GetComponentsInChildren<T>());
        return UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.gameObject.activeInHierarchy && c.GetComponentInParent<PopupUI>() == null);
    }

    // Taps the button on screen whose object is called `name`: runs its onClick handlers as NGUI would.
    public static bool Tap(string name)
    {
        var button = OnScreen<UIButton>().FirstOrDefault(b => b.isEnabled && b.name == name);
        if (button == null) return false;
        button.OnClick();
        return true;
    }

    // Prints the screen: its name, the texts of its active labels, its buttons and inputs.
    static void Show()
    {
        var layers = Layers();
        Console.WriteLine("== " + (layers.Count > 0 ? string.Join(" + ", layers.Select(l => l.name)) : "HUD") + " ==");
        Console.WriteLine("labels: " + string.Join(" | ", OnScreen<UILabel>().Select(l => (l.text ?? "").Replace('\n', ' ').Trim()).Where(t => t.Length > 0)));
        Console.WriteLine("buttons: " + string.Join(", ", OnScreen<UIButton>().Where(b => b.isEnabled).Select(b => b.name).Distinct()));
        var inputs = OnScreen<UIInput>().Select(i => i.name + " \"" + i.value + "\"").ToList();
        if (inputs.Count > 0) Console.WriteLine("inputs: " + string.Join(", ", inputs));
    }

    static int Script()
    {
        try
        {
            if (!EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<TitleUI>() != null, 20)) Fail("the splash screen never opened the Lobby");
            var title = UnityEngine.Object.FindObjectOfType<TitleUI>();
            EngineHost.RunFor(1);
            Console.WriteLine("title: " + title.m_versionLabel.text + (title.m_touchObject.activeSelf ? ", touch to start" : ", sign-in buttons"));
            if (title.m_touchObject.activeSelf) title.onClick();
            else title.onClickGoogleLogin();
            if (!EngineHost.RunUntil(() => PopupUI.popupStack.Any(p => p.popupType == PopupType.NicknamePopup) || !Singleton<DDWWW>.Instance.isLoading, 60))
                Fail("sign-in never reached the nickname popup or the game");
            if (Singleton<DDWWW>.Instance.isLoading)
            {
                var nickname = (NicknamePopup)PopupUI.popupStack.First(p => p.popupType == PopupType.NicknamePopup);
                nickname.m_input.value = "Host" + (DateTime.Now.Ticks % 10000);
                Console.WriteLine("nickname: " + nickname.m_input.value);
                nickname.onClickConfirm();
                if (!EngineHost.RunUntil(() => !Singleton<DDWWW>.Instance.isLoading, 60)) Fail("the game never started after the nickname");
            }
            EngineHost.RunFor(10);
            var stage = BattleStage.Instance;
            Console.WriteLine("wealth: gold " + Wealth.Instance.Gold + ", diamond " + Wealth.Instance.Cash);
            Console.WriteLine("stage: " + stage.stageData.id + " wave " + stage.wave + " status " + stage.currentStatus);
            foreach (var unit in stage.playerUnits.Values.Concat(stage.enemyUnits.Values))
                Console.WriteLine("unit: " + unit.name + " hp " + unit.battleUnitData.CurrentHP);
            Console.WriteLine("chat: " + UI_Singleton<ChatUI>.Instance.m_logLabel.text);
            Console.WriteLine("socket: " + DDWebSocket.status);
            foreach (var error in EngineHost.Errors.Distinct().Take(5)) Console.WriteLine("error: " + error);
            return 0;
        }
        catch (Exception e)
        {
            Console.WriteLine("FAILED: " + e.Message);
            foreach (var error in EngineHost.Errors.Distinct().Take(5)) Console.WriteLine("error: " + error);
            return 1;
        }
    }

    // Each line typed names a button to tap; "type INPUT TEXT" fills an input; "wait N" steps N seconds; "quit" ends.
    static int Interactive()
    {
        Console.WriteLine("Type a button's name to tap it, 'type INPUT TEXT' to fill an input, 'wait N' to run N seconds, 'quit' to end.");
        EngineHost.RunFor(3);
        Show();
        string line;
        while ((line = Console.ReadLine()) != null && (line = line.Trim()) != "quit")
        {
            string[] words = line.Split(new[] { ' ' }, 3);
            if (words[0] == "wait" && words.Length > 1) EngineHost.RunFor(float.Parse(words[1]));
            else if (words[0] == "type" && words.Length > 2)
            {
                var input = OnScreen<UIInput>().FirstOrDefault(i => i.name == words[1]);
                if (input != null) input.value = words[2];
                else Console.WriteLine("no input " + words[1]);
            }
            else if (!Tap(line)) Console.WriteLine("no active button " + line);
            EngineHost.RunFor(1);
            // a request still under way shows its loading popup: the screen is shown once it has answered
            EngineHost.RunUntil(() => !(PopupUI.popupStack.LastOrDefault() is LoadingIndicatorPopup), 30);
            Show();
        }
        return 0;
    }
}

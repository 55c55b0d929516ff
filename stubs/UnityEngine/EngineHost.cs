// The host-facing side of the Unity stand-in: does Unity's part (scenes, frames, pause/quit) for a program or a test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class EngineHost
    {
        static string s_resourcesRoot, s_dataRoot, s_deviceId;

        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.Android;
        public static SystemLanguage SystemLanguage { get; set; } = SystemLanguage.English;
        public static bool LogToConsole { get; set; } = true;
        public static List<string> Errors { get; } = new List<string>();
        public static List<string> OpenedUrls { get; } = new List<string>();
        public static bool QuitRequested { get; set; }

        // Folder of the game's Resources: the first folder up from the working directory (or the program) holding Game.slnx and Resources/.
        public static string ResourcesRoot
        {
            get => s_resourcesRoot ?? (s_resourcesRoot = FindResources());
            set { s_resourcesRoot = value; Resources.ClearCache(); }
        }

        // Where persistentDataPath and temporaryCachePath live (PlayerPrefs too): env UNITY_STANDIN_DATA, else <temp>/unity-standin/Game.
        public static string DataRoot
        {
            get => s_dataRoot ?? (s_dataRoot = Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA") ?? Path.Combine(Path.GetTempPath(), "unity-standin", "Game"));
            set { s_dataRoot = value; PlayerPrefs.Reload(); }
        }

        // Stable per machine: a hash of /etc/machine-id (or the machine and user name).
        public static string DeviceId
        {
            get
            {
                if (s_deviceId != null) return s_deviceId;
                string seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName + "/" + Environment.UserName;
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes("unity-standin:" + seed));
                return s_deviceId = Convert.ToHexString(hash).ToLowerInvariant();
            }
            set => s_deviceId = value;
        }

        static string FindResources()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "Game.slnx")) && Directory.Exists(Path.Combine(d.FullName, "Resources")))
                        return Path.Combine(d.FullName, "Resources");
            return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
        }

        public static void RegisterScene(string name, Action build) => Engine.s_scenes[name] = build;

        // One frame: Start (first time), FixedUpdate, Update, Invoke timers, coroutines, LateUpdate,
        // WaitForEndOfFrame, deferred Destroy, then a pending scene load. A WWW started earlier completes before the frame.
        public static void Step(float deltaTime = 1f / 30) => Engine.Step(deltaTime);

        // Frames run at Speed x real time (the socket's replies arrive in real time); 0 runs them as fast as it can.
        public static float Speed { get; set; } = 1f;

        static void Frame(float dt)
        {
            Step(dt);
            if (Speed > 0f) System.Threading.Thread.Sleep((int)(dt * 1000 / Speed));
        }

        public static void RunFor(float seconds, float dt = 1f / 30)
        {
            for (float t = 0f; t < seconds - dt * 0.5f; t += dt) Frame(dt);
        }

        // Gives up once maxSeconds have passed both in game time and in real time (the server answers in real time).
        public static bool RunUntil(Func<bool> cond, float maxSeconds, float dt = 1f / 30)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (float t = 0f; t < maxSeconds || clock.Elapsed.TotalSeconds < maxSeconds; t += dt)
            {
                if (cond()) return true;
                Frame(dt);
            }
            return cond();
        }

        public static void SendApplicationPause(bool paused) => Engine.Broadcast("OnApplicationPause", paused);
        public static void SendApplicationQuit() => Engine.Broadcast("OnApplicationQuit", null);

        public static void PressKey(KeyCode key) => Input.PressKey(key);
        public static void SetMouse(Vector3 position, bool held) => Input.SetMouse(position, held);
        public static void SetTouches(params Touch[] touches) => Input.SetTouches(touches);

        // Destroys every object and clears the stand-in's state (for tests); registered scenes and the settings above stay. PlayerPrefs are re-read from their file.
        public static void Reset()
        {
            Engine.Reset();
            WWW.CompletePending();
            Time.Reset();
            Input.Reset();
            Resources.ClearCache();
            PlayerPrefs.Reload();
            Errors.Clear();
            OpenedUrls.Clear();
            QuitRequested = false;
            Debug.logger.logEnabled = true;
            Screen.width = 1136;
            Screen.height = 640;
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Application.targetFrameRate = -1;
        }
    }
}

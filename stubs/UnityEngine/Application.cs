// Stand-in for Unity's UnityEngine.Application: platform and language as the host sets them, paths under a temporary folder.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform => EngineHost.Platform;
        public static SystemLanguage systemLanguage => EngineHost.SystemLanguage;
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath => Dir("persistent");
        public static string temporaryCachePath => Dir("cache");

        static string Dir(string name)
        {
            string path = Path.Combine(EngineHost.DataRoot, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static void LoadLevel(string name) => Engine.LoadScene(name);

        public static void OpenURL(string url)
        {
            // The URL is only recorded and logged; Unity opens it.
            EngineHost.OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            EngineHost.QuitRequested = true;
            Debug.Log("Application.Quit");
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here, while Unity's Screen.width and height are read-only.
        /// </summary>
        public static int width { get; set; } = 1136;
        public static int height { get; set; } = 640;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => EngineHost.DeviceId;
    }
}

// Stand-in for Unity's UnityEngine (the engine is not rebuilt here): Application (levels, URL, language, reachability), SystemLanguage, NetworkReachability.
using System;

namespace UnityEngine
{
    public enum SystemLanguage { Chinese, English, Japanese, ChineseSimplified, ChineseTraditional }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static SystemLanguage systemLanguage = FromLang(Environment.GetEnvironmentVariable("LANG") ?? "");
        /// <summary>
        /// Fixed at local network here; Unity reports the real connection.
        /// </summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate = -1;
        public static int loadedLevel { get; internal set; }

        static SystemLanguage FromLang(string lang) =>
            lang.StartsWith("ja") ? SystemLanguage.Japanese : lang.StartsWith("zh") ? SystemLanguage.ChineseTraditional : SystemLanguage.English;

        public static void LoadLevel(int index) => EngineHost.LoadScene(EngineHost.SceneByIndex(index), false);
        public static void LoadLevel(string name) => EngineHost.LoadScene(EngineHost.SceneByName(name), false);
        public static AsyncOperation LoadLevelAdditiveAsync(string levelName) => EngineHost.LoadScene(EngineHost.SceneByName(levelName), true);

        /// <summary>
        /// OpenURL only prints the URL here; Unity opens it with the system.
        /// </summary>
        public static void OpenURL(string url) => Console.Out.WriteLine("[OpenURL] " + url);
    }
}

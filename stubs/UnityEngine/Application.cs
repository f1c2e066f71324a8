// Stand-in for UnityEngine (the engine is not rebuilt): Application (paths and platform the host sets), SystemInfo.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        XboxOne = 27,
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        Japanese = 22,
        Korean = 23,
        Thai = 36,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static string s_strDataPath;
        static string s_strPersistentDataPath;

        /// <summary>Raised for every message that Debug logs.</summary>
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Always true in this stub, while Unity reports false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor { get; set; }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.ChineseSimplified;
        public static string identifier { get; set; } = "";
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Fixed to "Main" here, whereas Unity returns the name of the loaded scene.
        /// </summary>
        public static string loadedLevelName { get; } = "Main";

        /// <summary>
        /// Always 1 here; Unity counts the scenes in the build settings.
        /// </summary>
        public static int levelCount
        {
            get { return 1; }
        }

        /// <summary>Where config.cfg is read from; the host sets it (default: the program's folder).</summary>
        public static string dataPath
        {
            get { return s_strDataPath ?? AppContext.BaseDirectory.TrimEnd('/', '\\'); }
            set { s_strDataPath = value; }
        }

        /// <summary>Where PlayerPrefs and saved files go; the host sets it (default: "persistent" in the program's folder).</summary>
        public static string persistentDataPath
        {
            get { return s_strPersistentDataPath ?? Path.Combine(AppContext.BaseDirectory, "persistent"); }
            set { s_strPersistentDataPath = value; }
        }

        public static void Quit()
        {
            EngineLoop.QuitRequested = true;
        }

        /// <summary>
        /// Only logs the URL in this stub; Unity opens it in the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void LoadLevel(int index)
        {
            SceneManagement.SceneManager.LoadScene(index);
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = "0123456789abcdef0123456789abcdef";

        public static string operatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }
    }
}

// Stand-in for UnityEngine.Application: the save folder, play-mode facts, the log callback and Quit (ends Engine.Run).
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        internal static string dataFolder;
        public static string persistentDataPath
        {
            get
            {
                var path = dataFolder ?? Environment.GetEnvironmentVariable("WELVALIN_DATA");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "welvalin-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static string dataPath => Path.GetDirectoryName(typeof(Application).Assembly.Location);
        /// <summary>
        /// Fixed values, unlike Unity, where isEditor is true and isPlaying can be false when
        /// running in the editor.
        /// </summary>
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Settable here, unlike Unity's read-only property.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void Quit() => Engine.QuitRequested = true;

        internal static void Reset(string persistentDataPath)
        {
            dataFolder = persistentDataPath;
            logMessageReceived = null;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = -1;
        }
    }
}

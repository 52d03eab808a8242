// Stand-in for the Unity engine: the running player.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android,
        LinuxPlayer,
        LinuxEditor
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static bool quitRequested;

        public static event LogCallback logMessageReceived;

        public static event Action quitting;

        /// <summary>
        /// Settable and LinuxPlayer by default in this stub; in Unity it is read-only and reports
        /// the real platform.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string dataPath
        {
            get { return Path.Combine(Environment.CurrentDirectory, "Data"); }
        }

        public static string persistentDataPath
        {
            get { return Environment.CurrentDirectory; }
        }

        public static void OpenURL(string url)
        {
            // Only logs the address; Unity opens it.
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            quitRequested = true;
            quitting?.Invoke();
        }

        public static void LoadLevel(string name)
        {
            SceneManager.LoadScene(name);
        }

        internal static void RaiseLog(string text, LogType type)
        {
            // Passes an empty stack trace; Unity passes the real one.
            logMessageReceived?.Invoke(text, string.Empty, type);
        }
    }

    public static class Time
    {
        public static float deltaTime
        {
            get { return Frames.Step; }
        }

        public static float unscaledDeltaTime
        {
            get { return Frames.Step; }
        }

        public static float time
        {
            get { return Frames.frameCount * Frames.Step; }
        }
    }
}

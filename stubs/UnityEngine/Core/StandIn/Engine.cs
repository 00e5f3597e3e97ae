// Host API of the stand-in engine (no Unity counterpart): clock, paths, log output, quitting, start-up initializers and a full reset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        private static readonly List<string> _openedUrls = new List<string>();
        private static string _persistentDataPath;
        private static bool _shutDown;

        /// <summary>Folder of Application.persistentDataPath (saves, PlayerPrefs). Default: "SpaceCraft" in the user's data folder.</summary>
        public static string PersistentDataPath
        {
            get => _persistentDataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SpaceCraft");
            set => _persistentDataPath = value;
        }

        /// <summary>Application.version.</summary>
        public static string Version { get; set; } = "1.0";

        /// <summary>Screen.width and Screen.height (there is no screen).</summary>
        public static int ScreenWidth { get; set; } = 1920;

        public static int ScreenHeight { get; set; } = 1080;

        /// <summary>Where log lines are written ("[Type] message"); null writes nothing.</summary>
        public static TextWriter LogOutput { get; set; } = Console.Out;

        /// <summary>Every log message that passes Debug.unityLogger's filter, and the stand-in's own notices.</summary>
        public static event Action<LogType, string> LogMessage;

        /// <summary>Set by Application.Quit; the loop ends the run when it sees it.</summary>
        public static bool QuitRequested { get; private set; }

        /// <summary>URLs the game asked Application.OpenURL to open (none was opened).</summary>
        public static IReadOnlyList<string> OpenedUrls => _openedUrls;

        /// <summary>Starts a new frame <paramref name="seconds"/> of unscaled time after the last one (Time.deltaTime = seconds × timeScale).</summary>
        public static void AdvanceTime(float seconds)
        {
            Time.frameCount++;
            Time.unscaledTime += seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
        }

        /// <summary>Runs the game's [RuntimeInitializeOnLoadMethod] static methods of one load type.</summary>
        public static void RunRuntimeInitializers(Assembly assembly, RuntimeInitializeLoadType loadType)
        {
            foreach (Type type in assembly.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    RuntimeInitializeOnLoadMethodAttribute attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (attribute != null && attribute.loadType == loadType && method.GetParameters().Length == 0)
                    {
                        try
                        {
                            method.Invoke(null, null);
                        }
                        catch (TargetInvocationException e)
                        {
                            Debug.LogException(e.InnerException ?? e);
                        }
                    }
                }
            }
        }

        /// <summary>The end of the run: raises Application.quitting (once).</summary>
        public static void Shutdown()
        {
            if (_shutDown)
            {
                return;
            }
            _shutDown = true;
            Application.RaiseQuitting();
        }

        /// <summary>
        /// Back to a fresh start (for tests): unloads every scene (destroying its objects), empties the destroy queue,
        /// forgets scene builders, registered resources and PlayerPrefs read from disk, and resets time, cursor and log filter.
        /// </summary>
        public static void Reset()
        {
            SceneManager.UnloadAll();
            SceneManager.ClearBuilders();
            Objects.Reset();
            ResourceAssets.Clear();
            PlayerPrefs.Forget();
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.unscaledTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            Debug.unityLogger.filterLogType = LogType.Log;
            QuitRequested = false;
            _shutDown = false;
            _openedUrls.Clear();
        }

        internal static void RequestQuit()
        {
            QuitRequested = true;
        }

        internal static void RecordOpenUrl(string url)
        {
            _openedUrls.Add(url);
            WriteLog(LogType.Log, "Application.OpenURL(\"" + url + "\"): there is no browser here; nothing was opened.");
        }

        internal static void WriteLog(LogType logType, string message)
        {
            LogOutput?.WriteLine("[" + logType + "] " + message);
            LogMessage?.Invoke(logType, message);
        }
    }
}

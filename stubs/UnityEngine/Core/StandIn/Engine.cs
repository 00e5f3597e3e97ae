// Host API of the stand-in engine (no Unity counterpart): clock and frame loop, paths, log output, quitting, start-up initializers and a full reset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        private const float DefaultFrameTime = 0.05f;
        private const float DefaultFixedTime = 0.02f;
        private const float TimeTolerance = 1e-4f;

        private static string _persistentDataPath;
        private static bool _shutDown;
        private static double _time;
        private static double _unscaledTime;

        /// <summary>Folder of Application.persistentDataPath (saves, PlayerPrefs). Default: "SpaceCraft" in the user's data folder.</summary>
        public static string PersistentDataPath
        {
            get => _persistentDataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SpaceCraft");
            set => _persistentDataPath = value;
        }

        /// <summary>Application.version.</summary>
        public static string Version { get; set; } = "1.0";

        /// <summary>
        /// Where every web request goes (UnityWebRequest), "host" or "host:port", in place of the host its address names:
        /// this machine. Default: the environment variable SPACECRAFT_WEB_HOST, else 127.0.0.1 (the address's own port).
        /// </summary>
        public static string WebHost { get; set; } = DefaultWebHost();

        /// <summary>Screen.width and Screen.height (there is no screen).</summary>
        public static int ScreenWidth { get; set; } = 1920;

        public static int ScreenHeight { get; set; } = 1080;

        /// <summary>Where log lines are written ("[Type] message"); null writes nothing.</summary>
        public static TextWriter LogOutput { get; set; } = Console.Out;

        /// <summary>Every log message that passes Debug.unityLogger's filter, and the stand-in's own notices.</summary>
        public static event Action<LogType, string> LogMessage;

        /// <summary>Set by Application.Quit; the loop ends the run when it sees it.</summary>
        public static bool QuitRequested { get; private set; }

        /// <summary>Game time of one frame (Engine.Step), in seconds. Default 0.05; no frame waits for the wall clock.</summary>
        public static float FrameTime { get; set; } = DefaultFrameTime;

        /// <summary>Game time of one fixed step (FixedUpdate and the physics trigger pass), in seconds. Default 0.02.</summary>
        public static float FixedTime { get; set; } = DefaultFixedTime;

        /// <summary>
        /// Runs one frame: time moves on by <see cref="FrameTime"/>; FixedUpdate and the physics trigger pass for each
        /// fixed step due; Start of new scripts; Update; coroutines; due Invokes; LateUpdate; the input frame ends;
        /// end-of-frame coroutines; queued scene loads; queued destroys. What the game throws is logged; the frame goes on.
        /// </summary>
        public static void Step()
        {
            PlayerLoop.Step(FrameTime, FixedTime);
        }

        /// <summary>Runs frames until <paramref name="seconds"/> of game time went by (frames of paused time, timeScale 0, count their unscaled time), or Application.Quit was called.</summary>
        public static void RunFor(float seconds)
        {
            float elapsed = 0f;
            while (elapsed < seconds - TimeTolerance && !QuitRequested)
            {
                elapsed += StepCounted();
            }
        }

        /// <summary>
        /// Runs frames until <paramref name="condition"/> holds (checked before the first frame and after each one), at most
        /// <paramref name="maxSeconds"/> of game time (counted as in <see cref="RunFor"/>) or until Application.Quit. Returns whether it held.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            if (condition())
            {
                return true;
            }
            float elapsed = 0f;
            while (elapsed < maxSeconds - TimeTolerance && !QuitRequested)
            {
                elapsed += StepCounted();
                if (condition())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Starts a new frame <paramref name="seconds"/> of unscaled time after the last one (Time.deltaTime = seconds × timeScale).</summary>
        public static void AdvanceTime(float seconds)
        {
            // Kept in double, as Unity does, so that many small frames add up without drifting.
            Time.frameCount++;
            _unscaledTime += seconds;
            Time.unscaledTime = (float)_unscaledTime;
            Time.deltaTime = seconds * Time.timeScale;
            _time += (double)seconds * Time.timeScale;
            Time.time = (float)_time;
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
        /// forgets scene builders, registered resources, PlayerPrefs read from disk and the registries of colliders, terrains,
        /// moving bodies and cameras (prefabs included), and resets time, the frame loop
        /// (frame and fixed times, pending fixed time), cursor and log filter.
        /// </summary>
        public static void Reset()
        {
            SceneManager.UnloadAll();
            SceneManager.ClearBuilders();
            Objects.Reset();
            PlayerLoop.Reset();
            FrameTime = DefaultFrameTime;
            FixedTime = DefaultFixedTime;
            ResourceAssets.Clear();
            PlayerPrefs.Forget();
            Physics.ForgetAll();
            Camera.ForgetAll();
            _time = 0d;
            _unscaledTime = 0d;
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
            WebHost = DefaultWebHost();
        }

        private static string DefaultWebHost()
        {
            string setting = Environment.GetEnvironmentVariable("SPACECRAFT_WEB_HOST");
            return string.IsNullOrEmpty(setting) ? "127.0.0.1" : setting;
        }

        // One frame; the game time it took (its unscaled time when the game time stood still).
        private static float StepCounted()
        {
            float before = Time.time;
            Step();
            float advanced = Time.time - before;
            return advanced > 0f ? advanced : FrameTime;
        }

        internal static void RequestQuit()
        {
            QuitRequested = true;
        }

        internal static void RecordOpenUrl(string url)
        {
            WriteLog(LogType.Log, "Application.OpenURL(\"" + url + "\"): there is no browser here; nothing was opened.");
        }

        internal static void WriteLog(LogType logType, string message)
        {
            LogOutput?.WriteLine("[" + logType + "] " + message);
            LogMessage?.Invoke(logType, message);
        }
    }
}

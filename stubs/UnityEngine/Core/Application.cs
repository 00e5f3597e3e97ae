// Stand-in for UnityEngine.Application (Unity engine): a built player (not the editor); paths and version set by the host; OpenURL reaches nothing.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isEditor => false;

        public static bool isPlaying => true;

        /// <summary>
        /// Always true here, unlike Unity, where it follows whether the player window has focus.
        /// </summary>
        public static bool isFocused => true;

        public static string version => Engine.Version;

        public static string persistentDataPath
        {
            get
            {
                string path = Engine.PersistentDataPath;
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "SpaceCraft_Data");

        public static int targetFrameRate { get; set; } = -1;

        public static event Action quitting;

        public static void Quit()
        {
            Engine.RequestQuit();
        }

        public static void OpenURL(string url)
        {
            Engine.RecordOpenUrl(url);
        }

        internal static void RaiseQuitting()
        {
            quitting?.Invoke();
        }
    }
}

// Host API of the stand-in engine (no Unity counterpart): scene builders by name, and carrying out the queued scene loads.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Scenes are built in code: the host registers a builder per scene name; <c>SceneManager.LoadScene</c> /
    /// <c>LoadSceneAsync</c> / <c>UnloadSceneAsync</c> queue a request, and <see cref="ProcessPending"/> (the frame loop
    /// calls it once a frame) carries them out: a Single load unloads the loaded scenes (destroying their objects,
    /// raising <c>sceneUnloaded</c>), makes the new scene active, runs its builder (the GameObjects it creates land in
    /// that scene; their components are announced by <c>Objects.ComponentsCreated</c> once the builder returns), then
    /// raises <c>sceneLoaded</c> and completes the AsyncOperation.
    /// </summary>
    public static class Scenes
    {
        /// <summary>Registers (or replaces) the builder of a scene; it receives the scene being loaded.</summary>
        public static void Register(string sceneName, Action<Scene> builder)
        {
            if (string.IsNullOrEmpty(sceneName))
            {
                throw new ArgumentException("A scene needs a name.", nameof(sceneName));
            }
            SceneManager.RegisterBuilder(sceneName, builder ?? throw new ArgumentNullException(nameof(builder)));
        }

        /// <summary>Number of loads and unloads waiting for <see cref="ProcessPending"/>.</summary>
        public static int PendingCount => SceneManager.PendingCount;

        /// <summary>Carries out the queued loads and unloads in order.</summary>
        public static void ProcessPending()
        {
            SceneManager.ProcessPending();
        }
    }
}

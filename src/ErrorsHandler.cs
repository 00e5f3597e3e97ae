/*
 * A static holder for CriticalError, whose body is empty and so ignores every argument it gets.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SpaceCraft
{
    public static class ErrorsHandler
    {
        public static void CriticalError(string errorLog, GameObject gameObject = null, bool _stopPlayMode = true)
        {
        }
    }
}

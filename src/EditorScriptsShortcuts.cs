/*
 * Declares a MonoBehaviour with no fields or methods, so attaching it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SpaceCraft
{
    public class EditorScriptsShortcuts : MonoBehaviour
    {
    }
}

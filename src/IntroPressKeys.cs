/*
 * A private OnPressF1 method opens the game's persistent data folder with the system handler.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace SpaceCraft
{
    public class IntroPressKeys : MonoBehaviour
    {
        private void OnPressF1()
        {
            Application.OpenURL(Application.persistentDataPath);
        }
    }
}

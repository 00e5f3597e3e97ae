/*
 * Keeps one persistent instance that picks which controller icon set the interface shows. Start
 * detects a Steam Deck through Steamworks and, if one is found, switches the game into controller
 * mode. GetIcons then returns the Deck set first, the DualShock set when the current gamepad is of
 * that type, and the default set otherwise.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.DualShock;

namespace SpaceCraft
{
    public class GamepadRuntimeConfig : MonoBehaviour
    {
        public static GamepadRuntimeConfig Instance;
        [SerializeField] private IconsConfiguration _defaultControllerIcons;
        [SerializeField] private IconsConfiguration _steamdeckControllerIcons;
        [SerializeField] private IconsConfiguration _dualsenseControllerIcons;

        private bool _steamDeck;
        private void Awake()
        {
            // The first instance wins; any later copy destroys its whole GameObject.
            if (!Instance)
            {
                Instance = this;
                // DontDestroyOnLoad applies only to root objects, so a nested instance stays tied
                // to its scene.
                if (transform.parent == null)
                {
                    DontDestroyOnLoad(gameObject);
                }
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private void Start()
        {
            // The && short-circuit keeps SteamUtils from being called when the Steam API is not
            // initialised.
            _steamDeck = SteamManager.Initialized && SteamUtils.IsSteamRunningOnSteamDeck();
            if (_steamDeck)
            {
                GamepadConfig.Instance.SetIsUsingController(true);
            }
        }

        public IconsConfiguration GetIcons()
        {
            if (_steamDeck)
            {
                return _steamdeckControllerIcons;
            }
            // Checked on every call, so the icons follow whichever gamepad is current.
            if (Gamepad.current is DualShockGamepad)
            {
                return _dualsenseControllerIcons;
            }
            return _defaultControllerIcons;
        }
    }
}

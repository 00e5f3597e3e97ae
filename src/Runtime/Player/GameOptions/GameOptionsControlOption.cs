/*
 * Stores the control settings in PlayerPrefs and pushes them to the local player. Each property
 * reads its key with a serialized default and writes straight back, so the sliders and toggles
 * that set them only change the stored value. Apply hands sensitivities, inverted axes, field of
 * view and auto-run to the player's look and movement components once the local player has
 * started. Booleans are kept as 1 or 0.
 */
using SpaceCraft;
using UnityEngine;

namespace GameOptionsUtility
{
    class ControlOption : GameOption
    {
        /// <summary>
        /// Keys for each stored setting; every key begins with prefix.
        /// </summary>
        public class Preferences
        {
            public const string prefix = "GameOptions.Controls.";
            public const string mouseSensitivity = "GameOptions.Controls.MouseSensitivity";
            public const string gamepadSensitivity = "GameOptions.Controls.GamepadSensitivity";
            public const string gamepadSensitivityNewBindings = "GameOptions.Controls.GamepadNewBindings";
            public const string mouseAxisX = "GameOptions.Controls.MouseAxisX";
            public const string mouseAxisY = "GameOptions.Controls.MouseAxisY";
            public const string autoRun = "GameOptions.Controls.AutoRun";
            public const string gamepadDisabled = "GameOptions.Controls.GamepadDisabled";
            public const string emotesDisabled = "GameOptions.Controls.EmotesDisabled";
            public const string fov = "GameOptions.Controls.Fov";
        }

        /// <summary>
        /// Returned when a key has never been written; editable in the inspector.
        /// </summary>
        [Header("Defaults")]
        [SerializeField] protected float m_DefaultSensitivity = 0.02f;
        [SerializeField] protected float m_DefaultGamepadSensitivity = 7.5f;
        [SerializeField] protected float m_DefaultFov = 60f;
        [SerializeField] protected bool m_DefaultMouseAxisX = false;
        [SerializeField] protected bool m_DefaultMouseAxisY = false;
        [SerializeField] protected bool m_DefaultAutoRun = false;

        public float mouseSensitivity
        {
            get => PlayerPrefs.GetFloat(Preferences.mouseSensitivity, m_DefaultSensitivity);
            set => PlayerPrefs.SetFloat(Preferences.mouseSensitivity, value);
        }

        public float gamepadSensitivity
        {
            // The first read while the new-bindings flag is missing or 0 overwrites any stored
            // gamepad sensitivity with the default and sets the flag. For example, an older saved
            // 3 becomes 7.5 once, and later reads return whatever is stored. Because of this, even
            // a plain read can write to PlayerPrefs.
            get
            {
                if (PlayerPrefs.GetInt(Preferences.gamepadSensitivityNewBindings, 0) == 0)
                {
                    PlayerPrefs.SetFloat(Preferences.gamepadSensitivity, m_DefaultGamepadSensitivity);
                    PlayerPrefs.SetInt(Preferences.gamepadSensitivityNewBindings, 1);
                }
                return PlayerPrefs.GetFloat(Preferences.gamepadSensitivity, m_DefaultGamepadSensitivity);
            }
            set => PlayerPrefs.SetFloat(Preferences.gamepadSensitivity, value);
        }

        public bool mouseAxisX
        {
            // Only a stored 1 reads as true; any other stored number reads as false.
            get => PlayerPrefs.GetInt(Preferences.mouseAxisX, m_DefaultMouseAxisX ? 1 : 0) == 1 ? true : false;
            set => PlayerPrefs.SetInt(Preferences.mouseAxisX, (value) ? 1 : 0);
        }

        public bool mouseAxisY
        {
            get => PlayerPrefs.GetInt(Preferences.mouseAxisY, m_DefaultMouseAxisY ? 1 : 0) == 1 ? true : false;
            set => PlayerPrefs.SetInt(Preferences.mouseAxisY, (value) ? 1 : 0);
        }

        public float fov
        {
            get => PlayerPrefs.GetFloat(Preferences.fov, m_DefaultFov);
            set => PlayerPrefs.SetFloat(Preferences.fov, value);
        }

        public bool autoRun
        {
            get => PlayerPrefs.GetInt(Preferences.autoRun, m_DefaultAutoRun ? 1 : 0) == 1 ? true : false;
            set => PlayerPrefs.SetInt(Preferences.autoRun, (value) ? 1 : 0);
        }

        public bool gamepadDisabled
        {
            // No serialized default here: an unset key reads as false.
            get => PlayerPrefs.GetInt(Preferences.gamepadDisabled, 0) == 1 ? true : false;
            set => PlayerPrefs.SetInt(Preferences.gamepadDisabled, (value) ? 1 : 0);
        }
        public bool emotesDisabled
        {
            get => PlayerPrefs.GetInt(Preferences.emotesDisabled, 0) == 1 ? true : false;
            set => PlayerPrefs.SetInt(Preferences.emotesDisabled, (value) ? 1 : 0);
        }

        /// <summary>
        /// Nothing is applied when no PlayersManager exists. Emotes and gamepad-disabled are stored
        /// but not pushed here.
        /// </summary>
        public override void Apply()
        {
            if (Managers.GetManager<PlayersManager>() != null)
            {
                Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
                {
                    // Each value is read from PlayerPrefs when the callback runs, not when Apply
                    // is called, so changes made in between are picked up.
                    Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerLookable().SetSensitivity(mouseSensitivity);
                    Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerLookable().SetGamepadSensitivity(gamepadSensitivity);
                    Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerLookable().SetInvertMouseAxis(mouseAxisX, mouseAxisY);
                    Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerLookable().SetFov(fov);
                    Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerMovable().SetAutoRun(autoRun);
                });
            }
        }
    }
}

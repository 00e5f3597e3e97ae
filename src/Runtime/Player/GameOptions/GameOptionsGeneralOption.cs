/*
 * Stores language, screen-shake sensitivity and brightness in PlayerPrefs and applies the latter
 * two. Apply hands shake sensitivity to the local player's camera shake once that player has
 * started. It sets brightness on the environment right away.
 */
using SpaceCraft;
using UnityEngine;

namespace GameOptionsUtility
{
    class GeneralOption : GameOption
    {
        /// <summary>
        /// language holds the dropdown position written by DropDownLanguage, not a language name.
        /// </summary>
        public class Preferences
        {
            public const string prefix = "GameOptions.General.";
            public const string language = "GameOptions.General.Language";
            public const string shakeSensitivity = "GameOptions.General.ShakeSensitivity";
            public const string brightness = "GameOptions.General.Brightness";
        }

        [Header("Defaults")]
        [SerializeField] protected int m_DefaultLanguage = 0;
        [SerializeField] protected float m_DefaultShakeSensitivity = 1f;
        [SerializeField] protected float m_DefaultBrightness = 0.2f;

        public int language
        {
            get => PlayerPrefs.GetInt(Preferences.language, m_DefaultLanguage);
            set => PlayerPrefs.SetInt(Preferences.language, value);
        }

        public float shakeSensitivity
        {
            get => PlayerPrefs.GetFloat(Preferences.shakeSensitivity, m_DefaultShakeSensitivity);
            set => PlayerPrefs.SetFloat(Preferences.shakeSensitivity, value);
        }

        public float brightness
        {
            get => PlayerPrefs.GetFloat(Preferences.brightness, m_DefaultBrightness);
            set => PlayerPrefs.SetFloat(Preferences.brightness, value);
        }

        /// <summary>
        /// Each manager is checked separately, so brightness still applies when no PlayersManager
        /// exists.
        /// </summary>
        public override void Apply()
        {
            if (Managers.GetManager<PlayersManager>() != null)
            {
                Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(new System.Action(() =>
                {
                    Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerCameraShake().SetShakeSensitivity(shakeSensitivity);
                }));
            }

            if (Managers.GetManager<EnvironmentUpdater>() != null)
            {
                Managers.GetManager<EnvironmentUpdater>().SetBrightness(brightness);
                // Probe settings are refreshed after SetBrightness, so the update runs with the
                // new brightness in place.
                Managers.GetManager<EnvironmentUpdater>().UpdateProbeSettings();
            }
        }
    }
}

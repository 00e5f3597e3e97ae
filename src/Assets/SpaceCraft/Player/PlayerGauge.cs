/*
 * Base class for HUD gauge bars that hold a value, a maximum and a decrease label. SetMaxValue
 * fills the gauge the first time a positive maximum arrives. SetValue always runs the subclass's
 * GaugeVerifications before refreshing the slider.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class PlayerGauge<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Instance;
        public Slider gaugeSlider;
        public TextMeshProUGUI valueText;
        public TextMeshProUGUI decreaseText;
        public GameObject infitinityContainer;

        protected float gaugeValue;
        float maxValue;
        protected bool isInited;
        protected PlayerAudio playerAudio;
        protected GlobalAudioHandler globalAudioHandler;

        void Awake()
        {
            // Static fields are per closed generic type, so PlayerGaugeHealth.Instance and
            // PlayerGaugeOxygen.Instance are separate values.
            Instance = this as T;
        }

        void OnDestroy()
        {
            Instance = null;
        }

        void Start()
        {
            // If SetMaxValue initialized the gauge before Start, this setup is skipped, including
            // the player-started registration.
            if (isInited)
            {
                return;
            }

            globalAudioHandler = Managers.GetManager<GlobalAudioHandler>();

            decreaseText.gameObject.transform.parent.gameObject.SetActive(false);
            infitinityContainer.SetActive(false);

            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(delegate
            {
                playerAudio = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerAudio();
                // Once the local player starts, the gauge is reset to its maximum.
                SetValue(maxValue);
            });
        }

        public void SetMaxValue(float _newMaxValue)
        {
            maxValue = _newMaxValue;
            if (gaugeSlider != null)
            {
                gaugeSlider.maxValue = maxValue;
            }
            if (valueText != null)
            {
                valueText.text = maxValue.ToString();
            }

            // Applies only to the first positive maximum. A gauge value below this tiny threshold
            // counts as unset: SetMaxValue(100) with a value of 0 fills the gauge to 100, while an
            // already set value of 42 is kept.
            if (isInited == false && _newMaxValue > 0)
            {
                SetValue(gaugeValue < 1.1920929E-07f ? _newMaxValue : gaugeValue);
                // Set after SetValue, so subclass checks that require isInited skip this first
                // fill and raise no alert.
                isInited = true;
            }
        }

        public void UpdateDisplay()
        {
            if (gaugeSlider != null)
            {
                gaugeSlider.value = gaugeValue;
            }
        }

        protected virtual void GaugeVerifications()
        {
        }

        public void SetValue(float _gaugeValue)
        {
            gaugeValue = _gaugeValue;

            GaugeVerifications();
            UpdateDisplay();
        }


        public void SetDecreaseValue(bool _show, string _text = "")
        {
            decreaseText.gameObject.transform.parent.gameObject.SetActive(_show);
            // The infinity marker is hidden only when the text actually changes.
            if (decreaseText.text != _text)
            {
                decreaseText.text = _text;
                infitinityContainer.SetActive(false);
            }
        }

        public void SetInfinityStatus(bool _show)
        {
            infitinityContainer.SetActive(_show);
        }
    }
}

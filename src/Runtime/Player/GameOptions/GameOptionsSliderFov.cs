/*
 * Binds a UI slider to the stored field of view, converting linearly between the slider range and
 * MinMaxParameterValue; ControlOption.Apply passes the value to the player.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameOptionsUtility
{
    [RequireComponent(typeof(Slider))]
    public class SliderFov : MonoBehaviour
    {
        public Vector2 MinMaxSliderValue = new Vector2(0f, 1f),
                       MinMaxParameterValue;

        void OnEnable()
        {
            Slider slider = GetComponent<Slider>();
            // InitializeEntries runs before the listener is added, so setting slider.value stores
            // nothing; the explicit call afterwards saves the converted, clamped value.
            InitializeEntries(slider);
            slider.onValueChanged.AddListener(UpdateOptions);
            UpdateOptions(slider.value);
        }

        void OnDisable()
        {
            GetComponent<Slider>().onValueChanged.RemoveListener(UpdateOptions);
        }

        void InitializeEntries(Slider slider)
        {
            // Bounds come first so the value is not clamped to the old range.
            slider.minValue = MinMaxSliderValue.x;
            slider.maxValue = MinMaxSliderValue.y;
            slider.value = ParameterToSlider(GameOption.Get<ControlOption>().fov);
        }

        void UpdateOptions(float value)
        {
            GameOption.Get<ControlOption>().fov = SliderToParameter(value);
        }

        float ParameterToSlider(float value)
        {
            value = Mathf.InverseLerp(MinMaxParameterValue.x, MinMaxParameterValue.y, value);
            value = Mathf.Lerp(MinMaxSliderValue.x, MinMaxSliderValue.y, value);
            return value;
        }

        float SliderToParameter(float value)
        {
            // With a parameter range of 40 to 100, slider 0.5 on a 0–1 slider gives 0.5, then a
            // field of view of 70.
            value = Mathf.InverseLerp(MinMaxSliderValue.x, MinMaxSliderValue.y, value);
            value = Mathf.Lerp(MinMaxParameterValue.x, MinMaxParameterValue.y, value);
            return value;
        }
    }
}

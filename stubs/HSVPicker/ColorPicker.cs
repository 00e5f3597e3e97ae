// Stand-in for HSVPicker.ColorPicker (HSV Color Picker asset): the chosen colour and its change event, with the asset's
// hue slider (ColorSlider) and saturation/value box (SVBoxSlider) that pick it.
using UnityEngine;
using UnityEngine.UI;

namespace HSVPicker
{
    public class ColorPicker : MonoBehaviour
    {
        public ColorChangedEvent onValueChanged = new ColorChangedEvent();

        // The hue slider and the saturation (x) / value (y) box; moving the hue slider picks a colour.
        public Slider hueSlider;
        public BoxSlider svSlider;

        private Color _color = Color.red;

        private void Awake()
        {
            if (hueSlider != null)
            {
                hueSlider.onValueChanged.AddListener(hue => CurrentColor = HsvToRgb(hue, svSlider.value, svSlider.valueY));
            }
        }

        /// <summary>The chosen colour; setting a different colour tells the listeners of onValueChanged.</summary>
        public Color CurrentColor
        {
            get { return _color; }
            set
            {
                if (_color == value)
                {
                    return;
                }
                _color = value;
                onValueChanged.Invoke(_color);
            }
        }

        // HSVUtil's conversion: hue, saturation and value between 0 and 1.
        private static Color HsvToRgb(float hue, float saturation, float value)
        {
            float sector = hue * 6f;
            int index = Mathf.FloorToInt(sector) % 6;
            float fraction = sector - Mathf.Floor(sector);
            float p = value * (1f - saturation);
            float q = value * (1f - saturation * fraction);
            float t = value * (1f - saturation * (1f - fraction));
            switch (index)
            {
                case 0: return new Color(value, t, p);
                case 1: return new Color(q, value, p);
                case 2: return new Color(p, value, t);
                case 3: return new Color(p, q, value);
                case 4: return new Color(t, p, value);
                default: return new Color(value, p, q);
            }
        }
    }
}

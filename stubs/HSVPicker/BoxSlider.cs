// Stand-in for HSVPicker.BoxSlider (HSV Color Picker asset): a two-axis slider (saturation, value) holding its position.
using UnityEngine;
using UnityEngine.UI;

namespace HSVPicker
{
    public class BoxSlider : Selectable
    {
        private float _value;
        private float _valueY;

        /// <summary>Horizontal position, kept between 0 and 1.</summary>
        public float value
        {
            get { return _value; }
            set { _value = Mathf.Clamp01(value); }
        }

        /// <summary>Vertical position, kept between 0 and 1.</summary>
        public float valueY
        {
            get { return _valueY; }
            set { _valueY = Mathf.Clamp01(value); }
        }
    }
}

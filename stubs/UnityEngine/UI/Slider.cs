// Stand-in for UnityEngine.UI.Slider (Unity uGUI): a value kept between minValue and maxValue; a change raises onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float _minValue;
        [SerializeField] private float _maxValue = 1f;
        [SerializeField] private float _value;
        [SerializeField] private SliderEvent _onValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }

        public float minValue
        {
            get { return _minValue; }
            set
            {
                if (_minValue == value)
                {
                    return;
                }
                _minValue = value;
                Set(_value);
            }
        }

        public float maxValue
        {
            get { return _maxValue; }
            set
            {
                if (_maxValue == value)
                {
                    return;
                }
                _maxValue = value;
                Set(_value);
            }
        }

        public virtual float value
        {
            get { return _value; }
            set { Set(value); }
        }

        private void Set(float input)
        {
            // Unlike Unity's Slider, this stub never rounds to whole numbers and updates no handle
            // or fill. Only the stored value and onValueChanged change.
            float clamped = Mathf.Clamp(input, _minValue, _maxValue);
            if (_value == clamped)
            {
                return;
            }
            _value = clamped;
            _onValueChanged.Invoke(_value);
        }
    }
}

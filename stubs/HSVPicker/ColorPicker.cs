// Stand-in for HSVPicker.ColorPicker (HSV Color Picker asset): the chosen colour and its change event.
using UnityEngine;

namespace HSVPicker
{
    public class ColorPicker : MonoBehaviour
    {
        public ColorChangedEvent onValueChanged = new ColorChangedEvent();

        private Color _color = Color.red;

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
    }
}

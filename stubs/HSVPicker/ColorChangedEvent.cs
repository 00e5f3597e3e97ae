// Stand-in for HSVPicker.ColorChangedEvent (HSV Color Picker asset): event raised with the new colour.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace HSVPicker
{
    [Serializable]
    public class ColorChangedEvent : UnityEvent<Color>
    {
    }
}

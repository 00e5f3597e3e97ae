/*
 * Data holder for one popup: icon, text, seconds it stays visible and whether it may replace a
 * popup already on screen; PopupsHandler queues these and PopupDisplayer shows them.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class PopupData
    {
        public Sprite icon = null;
        public string text = null;
        public float displayTime = 0f;
        public bool forceDisplayImmediate = false;

        public PopupData(Sprite _icon, string _text, float _displayTime, bool _forceDisplayImmediate = false)
        {
            icon = _icon;
            text = _text;
            displayTime = _displayTime;
            forceDisplayImmediate = _forceDisplayImmediate;
        }
    }
}

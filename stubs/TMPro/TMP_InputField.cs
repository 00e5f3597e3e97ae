// Stand-in for TMPro.TMP_InputField (TextMeshPro): holds the typed text (cut to characterLimit), tells its changes and
// whether it has focus.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public OnChangeEvent onValueChanged = new OnChangeEvent();

        [SerializeField] private string _text = string.Empty;
        [SerializeField] private int _characterLimit;
        [NonSerialized] private bool _inputActivated;

        public string text
        {
            get { return _text; }
            set
            {
                string newText = value ?? string.Empty;
                if (_characterLimit > 0 && newText.Length > _characterLimit)
                {
                    newText = newText.Substring(0, _characterLimit);
                }
                if (_text == newText)
                {
                    return;
                }
                _text = newText;
                onValueChanged.Invoke(_text);
            }
        }

        public int characterLimit
        {
            get { return _characterLimit; }
            set
            {
                _characterLimit = Mathf.Max(0, value);
                text = _text;
            }
        }

        // Focused once activated, as long as it stays the selected object.
        public bool isFocused
        {
            get
            {
                if (!_inputActivated || !IsActive())
                {
                    return false;
                }
                EventSystem eventSystem = EventSystem.current;
                return eventSystem == null || eventSystem.currentSelectedGameObject == gameObject;
            }
        }

        /// <summary>
        /// This sets the flag at once and does not select the field. TextMeshPro activates the
        /// field on its next update and selects it. So isFocused stays false here until something
        /// else selects the field, unless there is no EventSystem.
        /// </summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            _inputActivated = true;
        }
    }
}

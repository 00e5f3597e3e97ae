/*
 * Reveals a string on the attached TextMeshProUGUI one more character per interval, driven by
 * Update while this behaviour is enabled. Init grabs the text component once, clears it and
 * disables the behaviour, so nothing is written until StartWriting stores the text, interval and
 * start index and re-enables it. Update then grows the visible prefix until the whole string is
 * shown, and disables itself again.
 */
using TMPro;
using UnityEngine;

namespace SpaceCraft
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TextHelperOneCharAtTime : MonoBehaviour
    {
        private int _textIndex;
        private string _textToWrite;
        private float _lastTimeCharWriten;
        private float _writingInterval;
        private TextMeshProUGUI _textContainer;

 
        void Start()
        {
            Init();
        }

        private void Init()
        {
            // Already set up, so return early; this keeps Start from clearing and disabling a
            // writer that StartWriting began before Start ran.
            if (_textContainer != null)
            {
                return;
            }

            _textContainer = GetComponent<TextMeshProUGUI>();
            _textContainer.text = "";
            enabled = false;
        }

        private void Update()
        {
            if (Time.time > _lastTimeCharWriten + _writingInterval)
            {
                // The index runs up to Length inclusive so the last Substring shows the full text:
                // for "Hi", frames show "H", then "Hi", then index 3 stops writing.
                if (_textIndex > _textToWrite.Length)
                {
                    enabled = false;
                    return;
                }
                _textContainer.text = _textToWrite.Substring(0, _textIndex);
                _lastTimeCharWriten = Time.time;
                _textIndex++;
            }
        }

        public void StartWriting(float writingInterval, string textToWrite)
        {
            Init();
            if (_textContainer == null) { return; }
            _textContainer.text = "";
            enabled = true;
            _textIndex = 1;
            // Setting the last write far in the past makes the first character appear on the next
            // Update instead of after one interval.
            _lastTimeCharWriten = Time.time - 1000f;
            _writingInterval = writingInterval;
            _textToWrite = textToWrite;
        }
    }
}

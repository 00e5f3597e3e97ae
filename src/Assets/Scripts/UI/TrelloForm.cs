using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

namespace SpaceCraft
{
    // The feedback form: the player writes a title and a description, and sends them (with the game version and
    // the number of players) to the feedback address. The listed objects are hidden in the frame of the sending,
    // so that the view sent along is the game's and not the form's.
    public class TrelloForm : MonoBehaviour
    {
        public TMP_InputField titleInput;
        public TMP_InputField descriptionInput;
        [SerializeField] private string _urlFeedback = "";

        private Action _onValidated;
        private List<GameObject> _toHideOnScreenshot = new List<GameObject>();
        private int _playersCount;

        /// <summary>
        /// The fields are cleared only when the form is shown. A null list becomes an empty one so
        /// Send can iterate it.
        /// </summary>
        public void ShowForm(bool show, int playersCount, Action onValidated, List<GameObject> toHideOnScreenshot)
        {
            _playersCount = playersCount;
            _onValidated = onValidated;
            _toHideOnScreenshot = toHideOnScreenshot ?? new List<GameObject>();
            gameObject.SetActive(show);
            if (show)
            {
                if (titleInput != null)
                {
                    titleInput.text = "";
                }
                if (descriptionInput != null)
                {
                    descriptionInput.text = "";
                }
            }
        }

        // Called by the form's send button.
        public void SendForm()
        {
            StartCoroutine(Send());
        }

        private IEnumerator Send()
        {
            // Only objects this call switched off are recorded, so objects already hidden stay
            // hidden afterwards.
            List<GameObject> hidden = new List<GameObject>();
            foreach (GameObject toHide in _toHideOnScreenshot)
            {
                if (toHide != null && toHide.activeSelf)
                {
                    toHide.SetActive(false);
                    hidden.Add(toHide);
                }
            }
            // Waiting for the end of the frame lets one frame render without the hidden objects
            // before sending.
            yield return new WaitForEndOfFrame();

            // The report has three lines: the title, the description, and "v" plus the application
            // version, " - players: " and the count.
            string report = $"{(titleInput != null ? titleInput.text : "")}\n{(descriptionInput != null ? descriptionInput.text : "")}\nv{Application.version} - players: {_playersCount}";
            if (string.IsNullOrEmpty(_urlFeedback))
            {
                Debug.Log("TrelloForm: no feedback address, the feedback was not sent.");
            }
            else
            {
                // The escaped report is appended directly to the address. The request is started
                // but its result is not read here.
                UnityWebRequest.Get(_urlFeedback + UnityWebRequest.EscapeURL(report)).SendWebRequest();
            }

            foreach (GameObject toShow in hidden)
            {
                toShow.SetActive(true);
            }
            // The callback runs whether or not an address is set.
            _onValidated?.Invoke();
        }
    }
}

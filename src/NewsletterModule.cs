/*
 * Sends the typed email address to a newsletter endpoint in a GET request, then swaps the visible
 * panel to show the form was submitted.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class NewsletterModule : MonoBehaviour
    {
        public TMP_InputField emailInput;
        /// <summary>
        /// The escaped email address is placed right after this prefix, and the source parameter
        /// below is appended after it.
        /// </summary>
        private string _urlNewsletter = "http://203.0.113.10:4000/subscribe?mail=";
        private string _urlNewsletterSource = "&source=PlanetCrafterInGame";
        public GameObject toShowAfterSubmit;
        public GameObject toHideAfterSubmit;

        /// <summary>
        /// The form starts visible and the confirmation starts hidden.
        /// </summary>
        private void Start()
        {
            toShowAfterSubmit.SetActive(false);
            toHideAfterSubmit.SetActive(true);
        }

        public void OnSubmitNewsletter()
        {
            // The request is started but never awaited or checked, so the panels change whether
            // the request succeeds or fails.
            UnityWebRequest.Get(_urlNewsletter + UnityWebRequest.EscapeURL(emailInput.text ?? string.Empty) + _urlNewsletterSource).SendWebRequest();
            toShowAfterSubmit.SetActive(true);
            toHideAfterSubmit.SetActive(false);
            // With a controller, the current default is selected again so navigation has a target
            // after the panels change.
            if (GamepadConfig.Instance.GetIsUsingController())
            {
                GamepadConfig.Instance.SelectCurrentDefault();
            }

        }
    }
}

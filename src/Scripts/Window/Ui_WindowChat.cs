/*
 * Shows the chat log and lets the local player send lines through ChatHandler. Each incoming
 * message becomes a copy of a text template under _textContent, and the list is trimmed to a size
 * cap. If the window is hidden when a message arrives, it shows on its own as just the scroll view
 * and hides again after five seconds. Opening the window shows every child of _content again,
 * hooks the send and navigation actions and focuses the input field; closing unhooks the actions.
 * Each open and each new message scrolls to the bottom two frames later.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class UiWindowChat : UiWindow
    {
        [SerializeField] private GameObject _gamepadSendButton;
        [SerializeField] private TMP_InputField _inputField;
        [SerializeField] private GameObject _textContent;
        [SerializeField] private GameObject _textField;
        /// <summary>
        /// Trimming leaves at most this many children before the new line is added, so with 50 the
        /// log can hold 51 entries.
        /// </summary>
        [SerializeField] private int _historySize = 50;
        [SerializeField] private InputActionReference _inputSendText;
        [SerializeField] private InputActionReference _inputNavigation;
        [SerializeField] private GameObject _content;
        [SerializeField] private GameObject _scrollView;

        public override DataConfig.UiType GetUiIdentifier()
        {
            _shouldDisplayPostProcessLayer = false;
            _uiIdentifier = DataConfig.UiType.Chat;
            return _uiIdentifier;
        }

        private void Awake()
        {
            // Starts hidden; the subscription below is made here and not in OnOpen, so messages
            // still reach the inactive window and can show it.
            gameObject.SetActive(false);
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
            {
                ChatHandler.Instance.OnChatMessageReceived += OnTextReceived;
            });
        }

        private void OnDestroy()
        {
            if (ChatHandler.Instance != null)
                ChatHandler.Instance.OnChatMessageReceived -= OnTextReceived;
        }
        

        public override void OnOpen()
        {
            base.OnOpen();
            _gamepadSendButton.SetActive(true);
            // Cancels a pending CloseScrollView so a popup already on screen cannot hide the
            // window that was just opened.
            StopAllCoroutines();
            // Undoes the popup mode of OnTextReceived, which hides everything under _content
            // except the scroll view.
            for (int childIndex = 0; childIndex < _content.transform.childCount; childIndex++)
            {
                _content.transform.GetChild(childIndex).gameObject.SetActive(true);
            }

            StartCoroutine(ScrollToBottom());
            _inputField.Select();
            _inputSendText.action.performed += OnSendText;
            _inputNavigation.action.performed += OnNavigate;
            Managers.GetManager<WindowsGamepadHandler>().SelectForController(_inputField.gameObject, false, false, false,false, true);
        }

        public override void OnClose()
        {
            _gamepadSendButton.SetActive(false);
            base.OnClose();
            _inputSendText.action.performed -= OnSendText;
            _inputNavigation.action.performed -= OnNavigate;
        }

        private void OnNavigate(InputAction.CallbackContext context)
        {
            // Each time the action performs, the scroll moves by a tenth of the stick's vertical
            // value; normalizedPosition y runs from 0 at the bottom to 1 at the top.
            _textContent.GetComponentInParent<ScrollRect>().normalizedPosition += 
                new Vector2(0, context.action.ReadValue<Vector2>().y * 0.1f);
        }

        public void OnSendText(InputAction.CallbackContext context)
        {
            // A blank or whitespace-only line closes all windows instead of sending, so pressing
            // send again on the cleared field leaves chat.
            var inputField = _inputField.text.Trim();
            _inputField.text = string.Empty;
            // Keeps focus in the field so the next line can be typed straight away.
            _inputField.ActivateInputField();

            if (inputField.Length > 0)
            {
                ChatHandler.Instance.SendChatMessage(inputField);
            }
            else
            {
                Managers.GetManager<WindowsHandler>().CloseAllWindows();
            }
        }

        private void OnTextReceived(PlayerData? player, string message)
        {
            while (_textContent.transform.childCount > _historySize)
            {
                // Index 1 is removed on each pass, so the first child stays and the oldest message
                // after it is destroyed.
                DestroyImmediate(_textContent.transform.GetChild(1).gameObject);
            }

            var textCopy = Instantiate(_textField, _textContent.transform);
            // A null player means a message with no sender, shown in italics without a name.
            textCopy.GetComponentInChildren<TMP_Text>().text = player != null
                ? $"<b><i>{player.Value.name}</b></i>: {message}"
                : $"<i>{message}</i>";

            // In popup mode the window becomes active with every child of _content hidden except
            // the scroll view, and a five-second timer then hides the whole window.
            if (gameObject.activeSelf == false)
            {
                gameObject.SetActive(true);
                for (int childIndex = 0; childIndex < _content.transform.childCount; childIndex++)
                {
                    _content.transform.GetChild(childIndex).gameObject.SetActive(false);
                }
                _scrollView.SetActive(true);
                StopAllCoroutines();
                StartCoroutine(CloseScrollView());
            }
            
            StartCoroutine(ScrollToBottom());
        }

        private IEnumerator ScrollToBottom()
        {
            // Waits two frames so the layout can take in the new content before jumping to the
            // bottom.
            yield return null;
            yield return null;
            _textContent.GetComponentInParent<ScrollRect>().normalizedPosition = new Vector2(0, 0);
        }

        private IEnumerator CloseScrollView()
        {
            yield return new WaitForSeconds(5);
            gameObject.SetActive(false);
        }

        public void PlayEmote(int emote)
        {
            var player = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            // Does nothing without an active player; otherwise closes all windows before the
            // third-person view plays the emote.
            if (player != null)
            {
                Managers.GetManager<WindowsHandler>().CloseAllWindows();
                player.GetComponent<PlayerThirdPersonView>().PlayEmote(emote, true);
            }
        }
    }
}

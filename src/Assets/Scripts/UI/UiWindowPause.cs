/*
 * Pause menu offering save, quit to the Intro scene, feedback, options and, when hosting with
 * Steam initialised, friend invites through the Steam overlay or a code copied to the clipboard.
 * OnOpen chooses which controls appear from whether this instance is the network server, whether a
 * save is running and whether Steam is initialised, then runs CheckTimeScale. OnClose and OnQuit
 * stop coroutines and reset Time.timeScale to 1. A Steam overlay callback registered in Start
 * re-enables the input action map that OnFriendInvite disables while the invite dialog is open.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using Unity.Netcode;
using Steamworks;

namespace SpaceCraft
{
    public class UiWindowPause : UiWindow
    {
        public InputActionAsset inputMap;
        public GameObject multiMargin;
        public GameObject inviteButton;
        public GameObject inviteCodeButton;
        public TextMeshProUGUI saveText;
        public Selectable saveButton;

        private string _originalSaveText;
        /// <summary>
        /// Button label before any code was shown; it is put back on later opens so an old code
        /// does not stay on the button.
        /// </summary>
        private string _originalCodeText;
        
        /// <summary>
        /// Kept in a field so the callback stays registered and can be disposed in OnDestroy.
        /// </summary>
        private Callback<GameOverlayActivated_t> _gamepadOverlayActivated;

        void Start()
        {
            _gamepadOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
        }

        private void OnDestroy()
        {
            if(_gamepadOverlayActivated != null)
                _gamepadOverlayActivated.Dispose();
        }

        public override DataConfig.UiType GetUiIdentifier()
        {
            _uiIdentifier = DataConfig.UiType.Pause;
            return _uiIdentifier;
        }

        public override void OnOpen()
        {
            // The save row is shown only on the network server.
            saveText.transform.parent.gameObject.SetActive(NetworkManager.Singleton != null && NetworkManager.Singleton.IsServer);
            if (_originalSaveText == null || _originalSaveText == "")
            {
                _originalSaveText = saveText.text;
            }

            // The button stays disabled while a save is running; the label is reset from its
            // localization id only when no save is running.
            saveButton.interactable = !Managers.GetManager<SavedDataHandler>().IsSaving(); ;
            if (!Managers.GetManager<SavedDataHandler>().IsSaving())
            {
                saveText.text = Localization.GetLocalizedString(saveText.gameObject.GetComponent<LocalizedText>().textId);
            }
            
            Managers.GetManager<WindowsGamepadHandler>().SelectForController(GetComponentInChildren<Selectable>().gameObject);
            base.OnOpen();
            StartCoroutine(CheckTimeScale(.1f));
            // Invite controls are hidden unless this instance is the server and Steam is
            // initialised.
            if (NetworkManager.Singleton == null || !NetworkManager.Singleton.IsServer
                                       || !SteamManager.Initialized)
            {
                multiMargin.SetActive(false);
                inviteButton.SetActive(false);
                inviteCodeButton.SetActive(false);
            }

            if (string.IsNullOrEmpty(_originalCodeText))
            {
                _originalCodeText = inviteCodeButton.GetComponentInChildren<TextMeshProUGUI>(true).text;
            }
            else
            {
                inviteCodeButton.GetComponentInChildren<TextMeshProUGUI>(true).text = _originalCodeText;
            }
        }

        public override void OnClose()
        {
            StopAllCoroutines();
            Time.timeScale = 1f;
            base.OnClose();
        }

        public void OnQuit()
        {
            StopAllCoroutines();
            Time.timeScale = 1f;
            // Time scale is reset first because it carries over into the loaded scene.
            SceneManager.LoadScene("Intro");
        }

        public void OnFeedback()
        {
            Managers.GetManager<WindowsHandler>().OpenAndReturnUi(DataConfig.UiType.Feedback);
        }

        public void OnOptions()
        {
            Managers.GetManager<WindowsHandler>().OpenAndReturnUi(DataConfig.UiType.Options);
        }

        public void OnWhishlist()
        {
            Application.OpenURL(GameConfig.SteamStorePageUrl);
        }

        public void OnSave()
        {
            // The label shows saved or waiting depending on whether a save can happen now; waiting
            // also disables the button. SaveWorldData is called in both cases.
            if (Managers.GetManager<SavedDataHandler>().IsSavePossible())
            {
                saveText.text = Localization.GetLocalizedString("UI_SAVED_OK");
            }
            else
            {
                saveText.text = Localization.GetLocalizedString("UI_SAVED_WAITING");
                saveButton.interactable = false;
            }

            Managers.GetManager<SavedDataHandler>().SaveWorldData();
            Resources.UnloadUnusedAssets();
        }

        public void OnBackToGame()
        {
            base.CloseAll();
        }

        public void OnFriendInvite()
        {
            SteamFriends.ActivateGameOverlayInviteDialogConnectString(GetInvitationCode());
            // Action map 1 stays off while the overlay dialog is up; OnGameOverlayActivated turns
            // it back on.
            inputMap.actionMaps[1].Disable();
        }

        public void OnDisplayCode()
        {
            TextMeshProUGUI buttonText = inviteCodeButton.GetComponentInChildren<TextMeshProUGUI>();
            buttonText.text = GetInvitationCode();
            // The code is shown on the button and copied to the system clipboard.
            GUIUtility.systemCopyBuffer = buttonText.text;
        }

        private string GetInvitationCode()
        {
            // The encoded Steam ID is followed by the session id padded to at least four digits;
            // for example, session 7 becomes 0007.
            return EncodingHelpers.Encode((ulong)SteamUser.GetSteamID()) +
                   Managers.GetManager<SavedDataHandler>().sessionId.ToString("0000");
        }

        
        private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
        {
            // m_bActive is 0 when the overlay has closed.
            if (pCallback.m_bActive == 0)
            {
                inputMap.actionMaps[1].Enable();
            }
        }
    }
}

/*
 * Runs the in-game HUD text: a hover info line, a position readout and a bottom-right status line.
 * Start waits for the local player through PlayersManager, binds player and settings references,
 * subscribes to window events and starts a coroutine that calls UpdateHud every .2 seconds. Update
 * only counts frames for the frame-rate estimate. Info text can be timed, and
 * CleanCursorTextIfCode leaves a timed message alone.
 */
using System.Collections;
using System.IO;
using System.Text;
using TMPro;
using UnityEngine;

namespace SpaceCraft
{
    public class BaseHudHandler : MonoBehaviour
    {
        public TextMeshProUGUI hoverText;
        public GameObject subjectPositionDecoration;
        public TextMeshProUGUI textPositionDecoration;
        public TextMeshProUGUI textBottomRight;
        public GameObject driveInputHints;

        private GameSettingsHandler _gameSettingsHandler;
        private PlayerCanAct _playerCanAct;
        private PlayerMovable _playerMovable;

        private float _updateHudEvery = .2f;
        /// <summary>
        /// Frames counted since the last HUD refresh, reset on each UpdateHud.
        /// </summary>
        private int _frameTillLastSecond = 0;
        private bool _hasMods = false;
        private System.Text.StringBuilder _stringBuilder = new System.Text.StringBuilder();

        private float _totalFrames = 0f;
        private float _totalFps = 0f;
        private float _averageFrames = 0;
        private int _hudUpdated = 0;

        public bool _showAverageFps = false;
        /// <summary>
        /// Set while a timed message is showing, so untimed clears leave it alone.
        /// </summary>
        public bool _keepCurrentText = false;
        private MusicData _currentMusicData;

        // Start is called before the first frame update
        public void Start()
        {
            hoverText.gameObject.SetActive(false);
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
            {
                subjectPositionDecoration = Managers.GetManager<PlayersManager>().GetActivePlayerController().gameObject;
                _playerCanAct = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerCanAct();
                _playerMovable = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerMovable();
                _gameSettingsHandler = Managers.GetManager<GameSettingsHandler>();
                Managers.GetManager<WindowsHandler>().onUiWindowEvent += OnUiWindowEvent;

                StartCoroutine(
                UpdateHudCoroutine(_updateHudEvery)
);
            });
            
            // Looks for a BepInEx plugins folder beside the data folder; any entry in it marks the
            // game as modded.
            string _directory = Path.GetDirectoryName(Application.dataPath) + "\\BepInEx\\plugins";
            if (Directory.Exists(_directory))
            {
                string[] fileEntries = Directory.GetFileSystemEntries(_directory);
                _hasMods = (fileEntries.Length != 0) ? true : false;
            }
           
        }

        private void Update()
        {
            _frameTillLastSecond++;
        }

        IEnumerator UpdateHudCoroutine(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                UpdateHud();

                yield return wait;
            }
        }

        public void UpdateHud()
        {
            // Player references are bound in the local-player callback, so nothing is shown before
            // that callback runs.
            if (subjectPositionDecoration == null)
            {
                return;
            }

            if (GameConfig.IsTrailerBuild)
            {
                textPositionDecoration.text = "";
                textBottomRight.text = "";
                return;
            }

            Vector3 position = subjectPositionDecoration.transform.position;
            
            _stringBuilder.Clear();
            // Inside a procedural instance, the instance label replaces the coordinates; otherwise
            // the readout is rounded x:y:z, for example 12:40:-7.
            if (ProceduralInstancesHandler.Instance.IsInsideAnInstance(position))
            {
                Managers.GetManager<WorldInstanceHandler>().GetCurrentInstanceLabel(_stringBuilder);
            }
            else
            {
                _stringBuilder.Append(Mathf.Round(position.x));
                _stringBuilder.Append(":");
                _stringBuilder.Append(Mathf.Round(position.y));
                _stringBuilder.Append(":");
                _stringBuilder.Append(Mathf.Round(position.z));
            }
            textPositionDecoration.text = _stringBuilder.ToString();

            _stringBuilder.Clear();
            _stringBuilder.Append("v");
            _stringBuilder.Append(Application.version);
            if (GameConfig.IsPrologue)
            {
                _stringBuilder.Append(" - Prologue");
            }
            _stringBuilder.Append(" (");
            _stringBuilder.Append(QualitySettings.GetQualityLevel());
            _stringBuilder.Append("-");
            // Writes 1 when the GPU resident drawer is on and 0 when it is off. The cast expects
            // the active render pipeline to be a URP asset.
            _stringBuilder.Append(((UnityEngine.Rendering.Universal.UniversalRenderPipelineAsset)UnityEngine.Rendering.GraphicsSettings.currentRenderPipeline).gpuResidentDrawerMode == UnityEngine.Rendering.GPUResidentDrawerMode.Disabled ? "0" : "1");
            _stringBuilder.Append(": ");
            
            // Frames are divided by the .2 second interval, so 12 frames gives 60.
            float _fpsDisplayed = _frameTillLastSecond / _updateHudEvery;
            _stringBuilder.Append(_fpsDisplayed);
            _stringBuilder.Append(")");
            _frameTillLastSecond = 0;

            if (_showAverageFps)
            {
                _totalFrames++;
                _totalFps += _fpsDisplayed;
                // Running mean of the displayed values, logged every tenth refresh.
                _averageFrames = _totalFps / _totalFrames;
                textBottomRight.fontSize = 25;
                _stringBuilder.Append("Avg fps : ");
                _stringBuilder.Append(_averageFrames);
                _hudUpdated++;
                if (_hudUpdated % 10 == 0)
                {
                    Debug.Log("Avg fps : " + Time.time + " : " + _averageFrames);
                }

            }

            if (_gameSettingsHandler.GetCurrentGameSettings().GetFreeCraft())
            {
                _stringBuilder.Append(" - Creative Mode");
            }
            if (_playerMovable.GetFlyMode())
            {
                _stringBuilder.Append(" - Fly Mode");
            }

            if (_hasMods)
            {
                _stringBuilder.Append(" - Modded");
            }

            // The track name is shown only in the editor.
            if (_currentMusicData != null &&  Application.isEditor)
            {
                _stringBuilder.Append("<br>Music : "+_currentMusicData.name);
            }
            textBottomRight.text = _stringBuilder.ToString();
            
        }

        public void DisplayCursorText(string localizationCode, float timeStayDisplayer = 0, string postfix = "", string prefix = "")
        {
            DisplayInfoText(localizationCode, timeStayDisplayer, postfix, prefix);
        }
        public void DisplayCursorText(string localizationCode, float timeStayDisplayer, Group group)
        {
            // The group's readable name is passed in as the postfix.
            DisplayInfoText(localizationCode, timeStayDisplayer, Readable.GetGroupName(group));
        }
        public void DisplayInfoText(string localizationCode, float timeStayDisplayer, string postfix = "", string prefix = "")
        {

            string _localized = Localization.GetLocalizedString(localizationCode);
            hoverText.gameObject.SetActive(true);

            // Falls back to the raw code when no localized string exists. The result reads prefix,
            // then text, then a space, then postfix.
            hoverText.text = prefix+((string.IsNullOrEmpty(_localized)) ? localizationCode : _localized) + " " + postfix; 
            _keepCurrentText = false;

            // Cancels a pending CleanCursorText, so an older timer cannot clear this text early.
            CancelInvoke();
            if (timeStayDisplayer > 0)
            {
                // Timed text is kept until its timer ends.
                _keepCurrentText = true;
                Invoke("CleanCursorText", timeStayDisplayer);
            }            
        }

        private void CleanCursorText()
        {
            _keepCurrentText = false;
            if (hoverText != null)
            {
                hoverText.gameObject.SetActive(false);
            }
        }

        public void CleanCursorTextIfCode(string localizationCode)
        {
            // Clears only untimed text. A null or empty code clears it whatever it says; otherwise
            // the current text must contain the code's localized string.
            if (_keepCurrentText == false && (string.IsNullOrEmpty(localizationCode) || hoverText.text.Contains(Localization.GetLocalizedString(localizationCode))))
            {
                CleanCursorText();
            }
        }

        private void OnDisable()
        {
            if(_showAverageFps)
            {
                Debug.Log("Total fps : " + _totalFps);
            }
        }

        private void OnUiWindowEvent(bool isOpen, UiWindow uiWindow)
        {
            if (isOpen)
            {
                // Opening any window clears the text, even a timed one.
                CleanCursorText();
            }
        }

        public void SetMusicTrackName(MusicData musicData)
        {
            _currentMusicData = musicData;
        }

        public GameObject GetDriveInputHints()
        {
            return driveInputHints;
        }
    }
}

/*
 * Shows a top-down map through an orthographic camera, with zoom and extra controls limited by
 * which rocket groups exist in the world. Init builds nine zoom sizes from 300 to 2000 and
 * matching Y positions for a zoom indicator. OnOpen enables the map displayer, turns off terrain
 * frustum handling and mesh occlusion, saves the fog setting, and sets the zoom cap and icons from
 * the rockets found; OnClose undoes these. Panning comes from buttons and from the navigate input
 * read every frame, and zoom comes from buttons or the zoom input.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class UiWindowMap : UiWindow
    {
        public Camera cameraMap;
        public GroupData groupRocketMapT1;
        public GroupData groupRocketMapT2;
        public GroupData groupRocketMapT3;
        public GroupData groupRocketMapT4;
        public GroupData groupRocketInformations1;
        public GroupData groupRocketDrones;
        public GameObject indicator;
        public GameObject rocket2Icon;
        public GameObject rocket3Icon;
        public GameObject rocket4Icon;
        public GameObject cameraView;
        public GameObject noCameraView;
        public GameObject moveArrowsObject;
        public float minIndicatorY;
        public float maxIndicatorY;

        public UnityEngine.InputSystem.InputActionReference inputNavigate;
        public UnityEngine.InputSystem.InputActionReference inputZoom;
        public GameObject gamepadButtonZoom;

        private float _minZoom = 300f;
        private float _maxZoom = 2000f;
        /// <summary>
        /// With 8 steps, each step list holds 9 entries, indices 0 to 8.
        /// </summary>
        private int _steps = 8;
        private List<float> _zoomSteps = new List<float>();
        private List<float> _indicatorSteps = new List<float>();
        /// <summary>
        /// Fog setting from before the map showed; it is restored when the map camera is hidden and
        /// on destroy.
        /// </summary>
        private bool _originalFogState;
        /// <summary>
        /// Index into both step lists, capped by _maxStep; _maxStep is only raised through
        /// Math.Max, so it never drops while this object lives.
        /// </summary>
        private int _currentStep;
        private int _maxStep;

        public override DataConfig.UiType GetUiIdentifier()
        {
            _uiIdentifier = DataConfig.UiType.Map;
            return _uiIdentifier;
        }
        
        private void Update()
        {
            UnityEngine.InputSystem.InputAction inputMapNavigateAction = inputNavigate.action;
            Vector2 inputValue = inputMapNavigateAction.ReadValue<Vector2>();
            if (Unity.Mathematics.math.lengthsq(inputValue) > 0) // Only update if input is detected
            {
                // Scales the input so full deflection pans the camera 200 world units per second.
                OnChangeDelta(inputValue * 200f * Time.deltaTime);
            }
        }

        private void Init()
        {
            // The lists are built once; later opens reuse them.
            if (_zoomSteps.Count > 0)
                return;

            // Example: zoomSeparator is (2000 - 300) / 8 = 212.5, so step i has size 300 + 212.5 *
            // i, giving 300 at step 0 and 2000 at step 8. The indicator moves evenly from
            // minIndicatorY at step 0 to maxIndicatorY at step 8.
            float zoomSeparator = (_maxZoom - _minZoom) / _steps;
            float inidicatorSeparator = (minIndicatorY - maxIndicatorY) / _steps;
            for (int i = 0; i <= _steps; i++)
            {
                _zoomSteps.Add(_minZoom + zoomSeparator * i);
                _indicatorSteps.Add(minIndicatorY - inidicatorSeparator * i);
            }
        }

        public override void OnOpen()
        {
            Managers.GetManager<MapDisplayerHandler>().gameObject.SetActive(true);
            
            // Saved before ShowCameraMap turns fog off, so closing can put it back.
            _originalFogState = RenderSettings.fog;
            // Must run before SetCameraDisplay, whose SetView call indexes the step lists.
            Init();

            
            Managers.GetManager<TerrainPerformanceHandler>().SetFrustrumState(false);
            Managers.GetManager<MeshOccluderHandler>().ChangeState(false);
            
            SetCameraDisplay();

            // Subscribed on open and removed on close, so zoom input acts only while the map is
            // open.
            inputZoom.action.performed += OnZoom;
            gamepadButtonZoom.SetActive(true);
            base.OnOpen();
            PlayersDataManager.Instance.SetMapPositionUpdateEnabled(true);
        }

        public override void OnClose()
        {
            Managers.GetManager<MapDisplayerHandler>().gameObject.SetActive(false);
            
            Managers.GetManager<TerrainPerformanceHandler>().SetFrustrumState(true);
            Managers.GetManager<LogisticManager>().SetDronesMapVisibility(false);
            Managers.GetManager<MeshOccluderHandler>().ChangeState(true);
            
            ShowCameraMap(false);
            inputZoom.action.performed -= OnZoom;
            gamepadButtonZoom.SetActive(false);
            base.OnClose();
            PlayersDataManager.Instance.SetMapPositionUpdateEnabled(false);
        }

        private void OnZoom(UnityEngine.InputSystem.InputAction.CallbackContext context)
        {
            OnChangeZoom(context.action.ReadValue<float>() > 0);
        }

        private void SetCameraDisplay()
        {
            ShowCameraMap(true);
            // True when any map rocket is found, and in the editor; it picks between the camera
            // view and the no-camera view.
            bool isTelescope = SetCameraDependingOfRocket();
            cameraView.SetActive(isTelescope);
            noCameraView.SetActive(!isTelescope);
            ShowUiDepenfingOfRocket();
        }

        /// <summary>
        /// Icons start dimmed and tiers are checked in order, so the highest tier found sets the
        /// zoom cap: T1 allows step 1, T2 step 3, T3 step 5, T4 step 8. Only T4, or running in the
        /// editor, shows the move arrows.
        /// </summary>
        private bool SetCameraDependingOfRocket()
        {
            bool hasTelescope = false;
            
            RocketIcon(rocket2Icon, false);
            RocketIcon(rocket3Icon, false);
            RocketIcon(rocket4Icon, false);
            moveArrowsObject.SetActive(false);

            if (WorldObjectsHandler.Instance.HasObjectInWorldObjects(groupRocketMapT1))
            {
                hasTelescope = true;
                _maxStep = Math.Max(_maxStep, 1);
            }
            if (WorldObjectsHandler.Instance.HasObjectInWorldObjects(groupRocketMapT2))
            {
                hasTelescope = true;
                _maxStep = Math.Max(_maxStep, 3);
                RocketIcon(rocket2Icon, true);
            }
            if (WorldObjectsHandler.Instance.HasObjectInWorldObjects(groupRocketMapT3))
            {
                hasTelescope = true;
                _maxStep = Math.Max(_maxStep, 5);
                RocketIcon(rocket2Icon, true);
                RocketIcon(rocket3Icon, true);
            }
            if (WorldObjectsHandler.Instance.HasObjectInWorldObjects(groupRocketMapT4) || Application.isEditor)
            {
                hasTelescope = true;
                _maxStep = Math.Max(_maxStep, 8);
                moveArrowsObject.SetActive(true);
                RocketIcon(rocket2Icon, true);
                RocketIcon(rocket3Icon, true);
                RocketIcon(rocket4Icon, true);
            }
            // Centres on the player and applies the current step even when no rocket is found.
            SetView(true);
            return hasTelescope;
        }

        private void RocketIcon(GameObject obj, bool isActive)
        {
            // Inactive icons stay visible but are drawn white at 20% alpha.
            obj.GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, isActive ? 1 : .2f);
        }

        private void ShowUiDepenfingOfRocket()
        {
            // Map information shows with groupRocketInformations1 or in the editor; drones on the
            // map need groupRocketDrones.
            Managers.GetManager<MapDisplayerHandler>().SetVisibility(WorldObjectsHandler.Instance.HasObjectInWorldObjects(groupRocketInformations1)  || Application.isEditor);
            Managers.GetManager<LogisticManager>().SetDronesMapVisibility(WorldObjectsHandler.Instance.HasObjectInWorldObjects(groupRocketDrones) );
        }
        
        #region User Actions

        public void OnChangeZoom(bool zoomIn)
        {
            // The step is clamped to 0..8 and then to _maxStep. Example: with only a T2 rocket
            // (_maxStep 3) at step 3, a true argument gives 4, which is set back to 3. With no
            // rocket _maxStep stays 0 and zoom stays at step 0. A true argument moves to a higher
            // step, which means a larger orthographic size.
            _currentStep += zoomIn ? 1 : -1;

            if (_currentStep < 0)
            {
                _currentStep = 0;
            }

            if (_currentStep >= _steps)
            {
                _currentStep = _steps;
            }

            if (_currentStep >= _maxStep)
            {
                _currentStep = _maxStep;
            }
            
            // Does not re-centre, so zoom keeps the current pan position.
            SetView(false);
        }
        
        public void OnChangeLeftRight(bool isRight)
        {
            Vector3 position = cameraMap.transform.position;
            int speedMultiplier = 100;
            // Left and right move along world Z (right is -Z); up and down move along world X (up
            // is +X), the same axis mapping OnChangeDelta uses.
            cameraMap.transform.position = new Vector3(position.x, cameraMap.transform.position.y, isRight? position.z-speedMultiplier : position.z+speedMultiplier);
        }
        
        public void OnChangeUpDown(bool isUp)
        {
            Vector3 position = cameraMap.transform.position;
            int speedMultiplier = 100;
            cameraMap.transform.position = new Vector3(isUp? position.x+speedMultiplier : position.x-speedMultiplier, cameraMap.transform.position.y, position.z);
        }
        
        public void OnChangeDelta(Vector2 delta)
        {
            // Screen X maps to world -Z and screen Y to world X; the camera height is unchanged.
            cameraMap.transform.position += new Vector3(delta.y, 0, -delta.x);
        }

        private void SetView(bool centerOnPlayer)
        {
            // Only X and Z come from the player, so the camera keeps its height.
            Transform position = Managers.GetManager<PlayersManager>().GetActivePlayerController().gameObject.transform;
            if (centerOnPlayer)
            {
                cameraMap.transform.position = new Vector3(position.position.x, cameraMap.transform.position.y, position.position.z);   
            }
            // The camera size and the indicator position both come from the same step index.
            cameraMap.orthographicSize = _zoomSteps[_currentStep];
            RectTransform rectTransform = indicator.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, _indicatorSteps[_currentStep]);
        }

        #endregion User Actions

        private void ShowCameraMap(bool show)
        {
            cameraMap.gameObject.SetActive(show);
            // Both the object and the camera component are toggled. Fog is off while the map shows
            // and returns to its saved value when the map is hidden.
            cameraMap.enabled = show;
            RenderSettings.fog = !show && _originalFogState;
        }
        
        private void OnDestroy()
        {
            // Puts fog back if this window is destroyed while the map is still showing.
            RenderSettings.fog = _originalFogState;
        }
    }
}

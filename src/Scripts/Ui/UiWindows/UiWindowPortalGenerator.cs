/*
 * Drives the portal window as a small state machine over the world instance handler. With no
 * portal open, it either offers a scan or, after a short pretend scan delay, lists the current
 * choices as selectable rows with seeded map markers. With a portal open, it shows a single row
 * for that portal, with a countdown refreshed each second and a callback to close it. OnOpen picks
 * the starting state and subscribes to the handler's choice and open events and to the scan input;
 * OnClose removes those subscriptions and stops the coroutines. OnChoicesUpdated,
 * ShowOpenedInstance and OnCloseInstance stop running coroutines before rebuilding, so a pending
 * display or the timer cannot write into the new layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace SpaceCraft
{
    /// <summary>
    /// This window allow the player to scan for portals and open one of them.
    /// Each portal shows the ingredients required to open it and its duration.
    /// Once a portal is open, the time left is shown in the UI and the portal can be closed.
    /// </summary>  
    public class UiWindowPortalGenerator : UiWindow
    {

        #region fields
        /// <summary>
        /// Panel holding the portal rows; ShowUiWindows toggles it against uiOnScanning so only one
        /// of them is active.
        /// </summary>
        public GameObject uiPortalsList;
        public GameObject uiOnScanning;
        /// <summary>
        /// Row prefab cloned into gridForInstances, once per choice or once for the opened portal.
        /// </summary>
        public GameObject uiWorldInstanceSelector;

        public GameObject mapMarkerContainer;
        /// <summary>
        /// Marker template cloned into mapMarkerContainer; CreateMapMarker activates each clone
        /// explicitly after instantiating it.
        /// </summary>
        public GameObject textMarkerGameObject;

        public GridLayoutGroup gridForInstances;
        public GameObject btnScan;
        public TextMeshProUGUI categoryTitleDuration;
        public TextMeshProUGUI categoryTitleRecipe;

        public GameObject gamepadSelectButton;
        public GameObject gamepadScanButton;
        /// <summary>
        /// Gamepad scan action: subscribed in OnOpen, removed in OnClose, and ignored while a
        /// portal is open.
        /// </summary>
        public InputActionReference inputScan;

        /// <summary>
        /// Fake scanning before open a portal
        /// </summary>  
        float _scanningTime = 2f;
        /// <summary>
        /// Number of instance choices to have
        /// </summary>  
        int _numberOfInstancesToShow = 3;

        /// <summary>
        /// Local-position bounds for map markers: x is drawn between -700 and 450.
        /// </summary>
        float _mapMarkerMinX = -700;
        float _mapMarkerMaxX = 450;

        /// <summary>
        /// Y bounds are given high to low; a marker's y is drawn between these two values from the
        /// same seeded generator as x.
        /// </summary>
        float _mapMarkerMinY = 100;
        float _mapMarkerMaxY = -100;

        /// <summary>
        /// Set on every OnOpen; DisplayInstances reads the backpack through it, so it needs OnOpen
        /// to have run first.
        /// </summary>
        private PlayerMainController _player;
        private Inventory _playerInventory;


        /// <summary>
        /// Cached in Start; the other methods fetch the same manager through Managers each time.
        /// </summary>
        private WorldInstanceHandler _worldInstanceHandler;
        /// <summary>
        /// Row of the opened portal, refreshed every second by UpdateTimeForOpenedInstance.
        /// </summary>
        private UiWorldInstanceSelector _openedInstanceSelector;
        #endregion


        private void Start()
        {
            _worldInstanceHandler = Managers.GetManager<WorldInstanceHandler>();
        }

        public override DataConfig.UiType GetUiIdentifier() { _uiIdentifier = DataConfig.UiType.PortalGenerator; return _uiIdentifier; }

        public override void OnOpen()
        {
            // Player and backpack inventory are read again on each open rather than kept from an
            // earlier one.
            _player = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            _playerInventory = _player.GetPlayerBackpack().GetInventory();
            // Show the list panel first, which also makes the space view visible, then clear rows
            // left from the previous opening.
            ShowUiWindows(uiPortalsList);
            CleanContainers();

            // Three entry states: a portal already open, choices already scanned, or nothing
            // scanned yet.
            if (Managers.GetManager<WorldInstanceHandler>().GetOpenedWorldInstanceData() == null )
            {
                WorldInstanceHandler.InstanceChoices? instanceChoices = Managers.GetManager<WorldInstanceHandler>().GetCurrentChoices();

                if (instanceChoices == null)
                {
                    btnScan.SetActive(true);
                    gamepadScanButton.SetActive(true);
                }
                else
                {
                    // Existing choices still go through the scanning panel and the delay in
                    // DisplayInstances before they appear.
                    ShowUiWindows(uiOnScanning);
                    StartCoroutine(DisplayInstances((WorldInstanceHandler.InstanceChoices)instanceChoices));
                }
            }
            else
            {
                ShowOpenedInstance();
            }

            // OnClose removes exactly these three handlers; they must stay paired, or the next
            // open would add a second copy and the handlers would run twice.
            Managers.GetManager<WorldInstanceHandler>().OnChoicesUpdated += OnChoicesUpdated;
            Managers.GetManager<WorldInstanceHandler>().OnInstanceOpened += ShowOpenedInstance;
            inputScan.action.performed += OnScanForInstances;  

            base.OnOpen();
        }

        #region starting the generation

        /// <summary>
        /// Used by the scan button and by OnCloseInstance. It only switches to the scanning panel
        /// and requests new choices; DisplayInstances, reached through OnChoicesUpdated, builds the
        /// rows.
        /// </summary>
        public void OnScanForInstances()
        {
            ShowUiWindows(uiOnScanning);

            Managers.GetManager<WorldInstanceHandler>().UpdateChoices(_numberOfInstancesToShow);
        }

        /// <summary>
        /// Input callback for the scan action; skipped while a portal is open, because the scan
        /// buttons are hidden in that state.
        /// </summary>
        void OnScanForInstances(InputAction.CallbackContext context)
        {
            if (Managers.GetManager<WorldInstanceHandler>().GetOpenedWorldInstanceData() != null) return;
            OnScanForInstances();
        }

        public void OnChoicesUpdated(WorldInstanceHandler.InstanceChoices choices)
        {
            // Cancels a display still waiting out its delay, and the time refresher, so only the
            // newest choices fill the grid.
            StopAllCoroutines();
            StartCoroutine(DisplayInstances(choices));
        }

        /// <summary>
        /// After a fake scanning time, display each portal choice with the ingredients it requires
        /// and a marker on the map.
        /// </summary>  
        public IEnumerator DisplayInstances(WorldInstanceHandler.InstanceChoices choices)
        {
            // The editor waits 0.25 seconds; builds wait _scanningTime, which is 2 seconds.
            yield return new WaitForSeconds((Application.isEditor) ? 0.25f : _scanningTime);

            // Scan stays available so the player can rescan, and the titles switch to recipe plus
            // duration mode.
            btnScan.SetActive(true);
            gamepadScanButton.SetActive(true);
            ShowUiWindows(uiPortalsList);
            SetCategoryTitlesDisplay(false);
            CleanContainers();

            // The planet angle follows the first choice's seed, so the same choice set always
            // gives the same view.
            RotatePlanet(choices.seeds[0]);

            // Reads one seed and one time-left per row, so choices must carry at least
            // _numberOfInstancesToShow entries of each.
            for (int i = 0; i < _numberOfInstancesToShow; i++)
            {
                // Get world instance data and show it
                WorldInstanceData worldInstance = _worldInstanceHandler.GetWorldInstanceDataViaSeed(choices.seeds[i], choices.timeLefts[i], false);
                GameObject world = GameObject.Instantiate(uiWorldInstanceSelector, gridForInstances.transform);
                Recipe associatedRecipe = worldInstance.GetRecipe();
                // One flag per ingredient group, telling the row which ingredients the backpack
                // already holds; the row gets OnOpenInstance as its click callback.
                List<bool> hasEnouhDisplay = _player.GetPlayerBackpack().GetInventory().ItemsContainsStatus(associatedRecipe.GetIngredientsGroupInRecipe());
                world.GetComponent<UiWorldInstanceSelector>().SetValues(worldInstance, associatedRecipe.GetIngredientsGroupInRecipe(), hasEnouhDisplay, OnOpenInstance);
                // The marker position comes from the seed, so a portal lands at the same map spot
                // every time it is listed.
                CreateMapMarker(i, worldInstance);
            }

            StartCoroutine(SelectFirstButtonInGrid());
        }

        private void CreateMapMarker(int index, WorldInstanceData worldInstance)
        {
            // Seeding with the world seed makes x and y deterministic for that portal.
            Unity.Mathematics.Random random = new Unity.Mathematics.Random((uint)worldInstance.GetSeed());
            GameObject marker = GameObject.Instantiate(textMarkerGameObject, mapMarkerContainer.transform);
            marker.SetActive(true);
            RectTransform markerRect = marker.GetComponent<RectTransform>();
            float x = random.NextFloat(_mapMarkerMinX, _mapMarkerMaxX);
            float y = random.NextFloat(_mapMarkerMinY, _mapMarkerMaxY);
            markerRect.transform.localPosition = new Vector2(x, y);
            string text = Localization.GetLocalizedString("Ui_instances_location") + " " + worldInstance.GetSeed().ToString();
            marker.GetComponentInChildren<TextMeshProUGUI>().text = text;
        }

        /// <summary>
        /// Open the selected portal. The ingredients are removed from the player inventory,
        /// except in editor.
        /// </summary>  
        public void OnOpenInstance(UiWorldInstanceSelector uiWorldInstanceSelector)
        {
            // Windows close before the scene opens; ingredients are then charged only in builds,
            // so in the editor portals open for free.
            Managers.GetManager<WindowsHandler>().CloseAllWindows();
            _worldInstanceHandler.SetAndOpenWorldInstanceScene(uiWorldInstanceSelector.GetAssociatedWorldInstanceData());

            if (!Application.isEditor)
            {
                // Charged from the inventory captured in OnOpen.
                InventoriesHandler.Instance.RemoveItemsFromInventory(uiWorldInstanceSelector.GetAssociatedWorldInstanceData().GetRecipe().GetIngredientsGroupInRecipe(), _playerInventory);
            }
        }

        #endregion

        #region managing world instace loading

        /// <summary>
        /// Close callback given to the opened-portal row: unloads the instance, stops the timer and
        /// goes straight into a fresh scan.
        /// </summary>
        public void OnCloseInstance(UiWorldInstanceSelector uiWorldInstanceSelector)
        {
            _worldInstanceHandler.UnloadInstance();
            StopAllCoroutines();
            OnScanForInstances();
        }

        public void ShowOpenedInstance()
        {
            // Stops a pending choice display and any previous timer before the rebuild.
            StopAllCoroutines();
            btnScan.SetActive(false);
            gamepadScanButton.SetActive(false);
            CleanContainers();
            SetCategoryTitlesDisplay(true);
   
            //quit curent instance button
            WorldInstanceData openedInstanceData = Managers.GetManager<WorldInstanceHandler>().GetOpenedWorldInstanceData();
            GameObject world = GameObject.Instantiate(uiWorldInstanceSelector, gridForInstances.transform);
            _openedInstanceSelector = world.GetComponent<UiWorldInstanceSelector>();
            _openedInstanceSelector.SetValues(openedInstanceData, null, null, OnCloseInstance, true);
            CreateMapMarker(0, openedInstanceData);
            
            //update button time
            StartCoroutine(nameof(UpdateTimeForOpenedInstance), 1f);

            RotatePlanet(openedInstanceData.GetSeed());
            StartCoroutine(SelectFirstButtonInGrid());
        }

        private IEnumerator SelectFirstButtonInGrid()
        {
            // Hint and selection are cleared first so nothing points at a row being replaced; the
            // one-frame wait lets the rebuilt grid settle before it is searched.
            gamepadSelectButton.SetActive(false);
            EventSystem.current.SetSelectedGameObject(null);
            yield return null; 

            // Only with a controller; mouse users get no preselected row.
            if (GamepadConfig.Instance.GetIsUsingController())
            {
                // Takes the first Selectable in hierarchy order. The select hint only shows if one
                // exists, so an empty grid leaves it hidden.
                Selectable firstSelectable = gridForInstances.GetComponentInChildren<Selectable>();

                if (firstSelectable != null)
                {
                    firstSelectable.Select();
                    gamepadSelectButton.SetActive(true);
                }
            }
        }


        private IEnumerator UpdateTimeForOpenedInstance(float timeRepeat)
        {
            // A single WaitForSeconds is reused for every tick.
            var wait = new WaitForSeconds(timeRepeat);

            // Endless loop, ended by StopAllCoroutines in OnChoicesUpdated, OnCloseInstance,
            // ShowOpenedInstance or OnClose.
            while (true)
            {
                // Re-reads the opened data each tick instead of keeping a copy, so the shown time
                // follows the handler.
                _openedInstanceSelector.UpdateWorldInstanceSelectorTime(Managers.GetManager<WorldInstanceHandler>().GetOpenedWorldInstanceData());
                yield return wait;
            }
        }

        #endregion


        /// <summary>
        /// Mirrors OnOpen: removes the three subscriptions, hides the space view and ends the
        /// coroutines.
        /// </summary>
        public override void OnClose()
        {
            gamepadScanButton.SetActive(false);
            gamepadSelectButton.SetActive(false);

            Managers.GetManager<WorldInstanceHandler>().OnChoicesUpdated -= OnChoicesUpdated;
            Managers.GetManager<WorldInstanceHandler>().OnInstanceOpened -= ShowOpenedInstance;
            inputScan.action.performed -= OnScanForInstances;
            Managers.GetManager<SpaceViewHandler>().SetVisibiltity(false, 0, 75, true);
            StopAllCoroutines();
            base.OnClose();
        }

        /// <summary>
        /// Show only one container, hidding others
        /// </summary>
        private void ShowUiWindows(GameObject containerToShow)
        {
            // if the instance container is opened, just show the planet
            if (containerToShow == uiPortalsList)
            {
                // Only the list panel brings up the space view; the scanning panel leaves it as it
                // is.
                Managers.GetManager<SpaceViewHandler>().SetVisibiltity(true, 0, 60, false);
            }

            // Each container is active only if it is the requested one; passing any other object
            // hides both.
            uiPortalsList.SetActive(uiPortalsList == containerToShow);
            uiOnScanning.SetActive(uiOnScanning == containerToShow);
        }

        /// <summary>
        /// Recipe title is hidden and duration title shows the time left when an instance is open
        /// </summary>
        private void SetCategoryTitlesDisplay(bool hasPortalOpen)
        {
            // adapt the title categories display
            categoryTitleRecipe.gameObject.SetActive(!hasPortalOpen);
            LocalizedText localizedDuration = categoryTitleDuration.GetComponent<LocalizedText>();

            if (hasPortalOpen)
            {
                // With a portal open, the duration column shows the time left instead.
                localizedDuration.ChangeTextId("Ui_instances_timeleft");
             }
            else
            {
                localizedDuration.ChangeTextId("Ui_instances_duration");
            }

            // Applies the newly set key to the text now.
            localizedDuration.UpdateTranslation();
        }

        /// <summary>
        /// Clear all displayed rows.
        /// </summary>  
        private void CleanContainers()
        {
            // Rows and markers are cleared together so their counts stay matched.
            GameObjects.DestroyAllChildren(gridForInstances.gameObject, false);
            GameObjects.DestroyAllChildren(mapMarkerContainer, false);
        }

        /// <summary>
        /// Rotate planet proper to the seed of the portal
        /// </summary>  
        private void RotatePlanet(int seed = 0)
        {
            // Seed 0, which is also the default, gives a fresh random angle from 150 to 359. Any
            // other seed always gives the same angle in that range, and Unity.Mathematics.Random,
            // which rejects a zero seed, is never built with 0.
            int planetRotation = (seed == 0) ? UnityEngine.Random.Range(150, 360) : new Unity.Mathematics.Random((uint)seed).NextInt(150, 360);
            
            Managers.GetManager<SpaceViewHandler>().RotatePlanet(planetRotation);
        }
    }
}

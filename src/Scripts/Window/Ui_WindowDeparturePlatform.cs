/*
 * Lets the player choose an ending at a departure platform. SetInventoryDeparturePlatform stores
 * the platform's inventory and machine, then picks which ending buttons to show from the current
 * planet, two story events, the token count, a drone count and the items in that inventory. With a
 * controller, each visible button is selected in turn as it is checked, so the last one shown
 * keeps the selection. Each Launch method starts the matching ending on the stored platform, so
 * SetInventoryDeparturePlatform must have run first.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class UiWindowDeparturePlatform : UiWindow
    {
        public PlanetData primePlanetData;
        public GameObject buttonSentinel;
        public GameObject buttonRiley;
        public GameObject buttonWardens;
        public GameObject deviceNotDestroyedContainer;

        public StoryEventData explosionStoryEventData;
        /// <summary>
        /// Riley also needs the explosion story event to have fired, the prime planet, and
        /// requiredItemsForRiley in the platform inventory.
        /// </summary>
        public int requiredTerraTokensForRiley;
        public List<GroupData> requiredItemsForRiley;
        public List<GroupData> requiredItemsForWardens;

        public PlanetData humblePlanetData;
        public GameObject buttonHumbleSentinel;
        public GameObject buttonHumbleStarform;
        public GameObject buttonHumbleSolo;
        public StoryEventData humbleOpenHatchStoryEventData;
        public List<GroupData> requiredItemsForHumbleStarform;
        public GroupData droneExplodableData;
        /// <summary>
        /// The Humble sentinel ending shows once the world holds at least this many objects of
        /// droneExplodableData.
        /// </summary>
        public int numberOfDronesToExplode;

        private InventoryAssociated _inventoryAssociated;
        private MachineDeparturePlatform _platform;

        public override DataConfig.UiType GetUiIdentifier()
        {
            _uiIdentifier = DataConfig.UiType.DeparturePlatform;
            return _uiIdentifier;
        }

        public void SetInventoryDeparturePlatform(InventoryAssociated inventoryAssociated, MachineDeparturePlatform platform)
        {
            _inventoryAssociated = inventoryAssociated;
            _platform = platform;
            HandleDisplay();
        }

        private void HandleDisplay()
        {
            bool buttonSelected = false;
            // The planet is matched by id against the two configured planets; on any other planet
            // both flags are false and no ending button shows.
            bool isOnHumble = Managers.GetManager<PlanetLoader>().GetPlanetData().GetPlanetId() == humblePlanetData.GetPlanetId();
            bool isOnPrime = Managers.GetManager<PlanetLoader>().GetPlanetData().GetPlanetId() == primePlanetData.GetPlanetId();

            bool hasDestroyedWardenDevice = Managers.GetManager<StoryEventsHandler>().EventHasBeenTriggered(explosionStoryEventData);
            // On prime, the notice shows until the explosion event fires; elsewhere it stays
            // hidden.
            deviceNotDestroyedContainer.SetActive(!hasDestroyedWardenDevice && isOnPrime);

            // The gamepad select button starts off and is turned on at the end only if a button
            // was selected.
            Managers.GetManager<WindowsGamepadHandler>().SetSelectButtonActive(false);

            // Every button is hidden first, so the callback only has to turn on those that
            // qualify.
            buttonSentinel.SetActive(false);
            buttonRiley.SetActive(false);
            buttonWardens.SetActive(false);
            buttonHumbleSentinel.SetActive(false);
            buttonHumbleStarform.SetActive(false);
            buttonHumbleSolo.SetActive(false);

            _inventoryAssociated.GetInventory((inventory) =>
            {
                if (hasDestroyedWardenDevice && isOnPrime)
                {
                    buttonSentinel.SetActive(true);
                    buttonSelected = SelectButtonInDepartureUi(buttonSentinel);
                }

                // Example: with requiredTerraTokensForRiley at 1000 and 1200 tokens, on prime
                // after the explosion, the Riley button shows only if requiredItemsForRiley are in
                // the inventory.
                if (hasDestroyedWardenDevice && isOnPrime && TokensHandler.Instance.GetTokensNumber() >= requiredTerraTokensForRiley)
                {
                    buttonRiley.SetActive(HasRequiredItems(inventory, requiredItemsForRiley));
                    buttonSelected = SelectButtonInDepartureUi(buttonRiley);
                }

                if (isOnPrime)
                {
                    buttonWardens.SetActive(HasRequiredItems(inventory, requiredItemsForWardens));
                }
                // Called outside the isOnPrime check; off prime the Wardens button stays hidden,
                // so this returns false.
                buttonSelected = SelectButtonInDepartureUi(buttonWardens);

                if (isOnHumble)
                {
                    var numberOfDrones = WorldObjectsHandler.Instance.GetObjectInWorldObjectsCount(droneExplodableData);
                    if (isOnHumble && numberOfDrones >= numberOfDronesToExplode)
                    {
                        buttonHumbleSentinel.SetActive(true);
                        buttonSelected = SelectButtonInDepartureUi(buttonHumbleSentinel);
                    }

                    bool canStartHumbleStarformEnding = HasRequiredItems(inventory, requiredItemsForHumbleStarform);
                    // Starform needs the hatch story event and the groups in
                    // requiredItemsForHumbleStarform in the platform inventory.
                    if (Managers.GetManager<StoryEventsHandler>().EventHasBeenTriggered(humbleOpenHatchStoryEventData) && isOnHumble && canStartHumbleStarformEnding)
                    {
                        buttonHumbleStarform.SetActive(true);
                        buttonSelected = SelectButtonInDepartureUi(buttonHumbleStarform);
                    }

                    // The solo ending is shown on Humble whatever the other conditions are.
                    buttonHumbleSolo.SetActive(true);
                }

                if (GamepadConfig.Instance.GetIsUsingController() && buttonSelected)
                {
                    Managers.GetManager<WindowsGamepadHandler>().SetSelectButtonActive(true);
                }
            });
        }

        private bool SelectButtonInDepartureUi(GameObject buttonToSelect)
        {
            // Selects only a visible button, and only with a controller; the result tells the
            // caller whether the selection moved.
            if (buttonToSelect.activeSelf && GamepadConfig.Instance.GetIsUsingController())
            {
                buttonToSelect.GetComponent<Selectable>().Select();
                return true;
            }
            return false;
        }

        private bool HasRequiredItems(Inventory inventoryOfPlatform, List<GroupData> requiredItems)
        {
            // Maps each configured GroupData to its runtime Group by id, then lets
            // Inventory.ContainsItems decide.
            List<Group> groups = new List<Group>();
            foreach (var data in requiredItems)
            {
                groups.Add(GroupsHandler.GetGroupViaId(data.id));
            }

            var display = inventoryOfPlatform.ContainsItems(groups);
            return display;
        }

        public void LaunchEndingSentinel()
        {
            // Uses _platform, which only SetInventoryDeparturePlatform sets.
            _platform.StartEndingSequence(MachineDeparturePlatform.EndingType.Sentinel);
        }

        public void LaunchEndingRiley()
        {
            _platform.StartEndingSequence(MachineDeparturePlatform.EndingType.Riley);
        }

        public void LaunchEndingWardens()
        {
            _platform.StartEndingSequence(MachineDeparturePlatform.EndingType.Wardens);
        }

        public void LaunchEndingHumbleSentinel()
        {
            _platform.StartEndingSequence(MachineDeparturePlatform.EndingType.HumbleSentinel);
        }

        public void LaunchEndingHumbleStarform()
        {
            _platform.StartEndingSequence(MachineDeparturePlatform.EndingType.HumbleStarform);
        }

        public void LaunchEndingHumbleSolo()
        {
            _platform.StartEndingSequence(MachineDeparturePlatform.EndingType.HumbleSolo);
        }
    }
}

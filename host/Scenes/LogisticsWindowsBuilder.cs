using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SpaceCraft.Host
{
    // The windows of the logistics, space and trade machines, hidden until opened: Logistics (supply, demand, drones),
    // Rockets (launched rockets and the space view), Trade (the catalog bought with tokens) and the Departure Platform
    // (its endings); the black screen of the ending.
    public class LogisticsWindowsBuilder
    {
        private readonly GameAssets _assets;
        private GameObject _groupLine;

        public LogisticsWindowsBuilder(GameAssets assets)
        {
            _assets = assets;
        }

        public void Build(GameObject windows, GameObject ui)
        {
            _groupLine = GroupLine();
            BuildLogistics(windows);
            BuildRockets(windows);
            BuildTrade(windows);
            BuildDeparture(windows);
            BuildBlackScreen(ui);
            BuildSpaceView(ui);
        }

        // A line of a window's list: the group's icon and name, a quantity, a label, and + / - buttons (trade catalog).
        public static GameObject GroupLine()
        {
            return Objects.CreatePrefab("UiGroupLine", root =>
            {
                root.AddComponent<RectTransform>();
                UiGroupLine line = root.AddComponent<UiGroupLine>();
                line.imageContainer = Ui.Image("Icon", root);
                line.nameText = Ui.Text("Name", root);
                line.quantityText = Ui.Text("Quantity", root);
                line.labelText = Ui.Text("Label", root);
                line.plusMinusContainer = Ui.Node("PlusMinus", root, false);
                PlusMinus("Plus", line, 1);
                PlusMinus("Minus", line, -1);
            });
        }

        private static void PlusMinus(string name, UiGroupLine line, int offset)
        {
            Button button = Ui.Node(name, line.plusMinusContainer).AddComponent<Button>();
            PersistentCalls.Add(button.onClick, line.OnClickPlusMinus, offset);
            Ui.Text("Label", button.gameObject, offset > 0 ? "+" : "-");
        }

        // Every inventory's supply and demand groups, and the drones: all, those going to a supply, those going to a demand.
        private void BuildLogistics(GameObject windows)
        {
            GameObject window = Ui.Node("UiWindowLogistics", windows, false);
            UiWindowLogistics logistics = window.AddComponent<UiWindowLogistics>();
            logistics.title = Ui.Text("Title", window, "Logistics");
            logistics.dronesGroups = new List<GroupData> { _assets.Logistics.Drone };
            logistics.gridDrones = Ui.Node("Drones", window).AddComponent<GridLayoutGroup>();
            logistics.gridSupply = Ui.Node("Supply", window).AddComponent<GridLayoutGroup>();
            logistics.gridDemand = Ui.Node("Demand", window).AddComponent<GridLayoutGroup>();
            logistics.groupLineGameObject = _groupLine;
        }

        private void BuildRockets(GameObject windows)
        {
            GameObject window = Ui.Node("UiWindowRockets", windows, false);
            UiWindowRockets rockets = window.AddComponent<UiWindowRockets>();
            rockets.title = Ui.Text("Title", window, "Rockets");
            rockets.gridGenerationRockets = Ui.Node("GenerationRockets", window).AddComponent<GridLayoutGroup>();
            rockets.gridOtherRockets = Ui.Node("OtherRockets", window).AddComponent<GridLayoutGroup>();
            rockets.rocketsGenerationGroups = new List<GroupData> { _assets.Logistics.Rocket };
            rockets.rocketsOtherGroups = new List<GroupData>();
            rockets.groupLineGameObject = _groupLine;
        }

        // With the rocket on site: the catalog (the first grid), the token counts and the launch button; else the time
        // before it is back.
        private void BuildTrade(GameObject windows)
        {
            GameObject window = Ui.Node("UiWindowTrade", windows, false);
            UiWindowTrade trade = window.AddComponent<UiWindowTrade>();
            trade.title = Ui.Text("Title", window, "Trade");
            trade.uiRocketOnSite = Ui.Node("RocketOnSite", window);
            GameObject catalog = Ui.Node("Catalog", trade.uiRocketOnSite);
            catalog.AddComponent<ScrollRect>();
            Ui.Node("Grid", catalog).AddComponent<GridLayoutGroup>();
            catalog.AddComponent<ScrollRectAutoScroll>();
            trade.uiGroupLineGameObject = _groupLine;
            trade.currentTokens = Ui.Text("CurrentTokens", trade.uiRocketOnSite);
            trade.costTokens = Ui.Text("CostTokens", trade.uiRocketOnSite);
            trade.inventoryValue = Ui.Text("InventoryValue", trade.uiRocketOnSite);
            trade.lifeTimeValue = Ui.Text("LifeTimeTokens", trade.uiRocketOnSite);
            trade.buttonLaunch = Ui.Button("Launch", trade.uiRocketOnSite, trade.OnClickSendTradeRocket, "Launch");
            trade.groupListForValuables = UiPrefabs.GroupList(trade.uiRocketOnSite);
            trade.groupListForValuables.groupDisplayerGameObject = InventoryPrefabs.GroupDisplayer();
            trade.planetsButtons = Ui.Node("Planets", trade.uiRocketOnSite, false);
            Ui.Button("BaseTrading", trade.planetsButtons, trade.OnClickBaseTrading, "Base");
            Ui.Button("InterplanetaryTrading", trade.planetsButtons, trade.OnClickInterplanetaryTrading, "Interplanetary");
            trade.uiRocketOffSite = Ui.Node("RocketOffSite", window, false);
            trade.textReturnIn = Ui.Text("ReturnIn", trade.uiRocketOffSite);
            trade.currentTokensOffline = Ui.Text("CurrentTokensOffline", trade.uiRocketOffSite);
            trade.gamepadLaunchButton = Ui.Node("GamepadLaunch", window, false);
            trade.inputLaunch = _assets.Controls.Reference("Launch");
        }

        // The endings' buttons, shown as their conditions allow (Prime: Sentinel, Riley, Wardens; Humble: the other three).
        private void BuildDeparture(GameObject windows)
        {
            GameObject window = Ui.Node("UiWindowDeparturePlatform", windows, false);
            UiWindowDeparturePlatform departure = window.AddComponent<UiWindowDeparturePlatform>();
            departure.title = Ui.Text("Title", window, "Departure");
            LogisticsAssets logistics = _assets.Logistics;
            departure.primePlanetData = _assets.Planet;
            departure.humblePlanetData = logistics.Humble;
            departure.explosionStoryEventData = logistics.WardenDeviceExplosion;
            departure.humbleOpenHatchStoryEventData = logistics.WardenDeviceExplosion;
            departure.requiredTerraTokensForRiley = LogisticsAssets.TokensForRiley;
            departure.requiredItemsForRiley = new List<GroupData> { logistics.GoldenEffigy };
            departure.requiredItemsForWardens = new List<GroupData> { logistics.WardenKey };
            departure.requiredItemsForHumbleStarform = new List<GroupData> { logistics.WardenKey };
            departure.droneExplodableData = logistics.WardenKey;
            departure.numberOfDronesToExplode = 3;
            departure.deviceNotDestroyedContainer = Ui.Node("DeviceNotDestroyed", window, false);
            departure.buttonSentinel = Ui.Button("EndingSentinel", window, departure.LaunchEndingSentinel, "Sentinel").gameObject;
            departure.buttonRiley = Ui.Button("EndingRiley", window, departure.LaunchEndingRiley, "Riley").gameObject;
            departure.buttonWardens = Ui.Button("EndingWardens", window, departure.LaunchEndingWardens, "Wardens").gameObject;
            departure.buttonHumbleSentinel = Ui.Button("EndingHumbleSentinel", window, departure.LaunchEndingHumbleSentinel, "Sentinel").gameObject;
            departure.buttonHumbleStarform = Ui.Button("EndingHumbleStarform", window, departure.LaunchEndingHumbleStarform, "Starform").gameObject;
            departure.buttonHumbleSolo = Ui.Button("EndingHumbleSolo", window, departure.LaunchEndingHumbleSolo, "Solo").gameObject;
        }

        // The ending's black screen (hidden at start): its image, the game's and the studio's logos and the ending text.
        private static void BuildBlackScreen(GameObject ui)
        {
            GameObject screen = Ui.Canvas("BlackScreen", ui);
            Ui.Image("Black", screen).color = Color.black;
            BlackScreen blackScreen = screen.AddComponent<BlackScreen>();
            Serialized.Set(blackScreen, "_logoGame", Logo("LogoGame", screen));
            Serialized.Set(blackScreen, "_logoStudio", Logo("LogoStudio", screen));
            GameObject endingText = Ui.Node("EndingText", screen, false);
            Ui.Text("Text", endingText).gameObject.AddComponent<TextHelperOneCharAtTime>();
            Serialized.Set(blackScreen, "_endingText", endingText);
        }

        // The space view the Rockets window shows: the planet turning with the launched rockets around it (its camera
        // is on only while shown).
        private void BuildSpaceView(GameObject ui)
        {
            GameObject spaceView = Ui.Node("SpaceView", ui);
            SpaceViewHandler handler = spaceView.AddComponent<SpaceViewHandler>();
            handler.mainContainer = Ui.Node("Main", spaceView);
            new GameObject("SpaceCamera").AddComponent<Camera>().transform.SetParent(handler.mainContainer.transform, false);
            handler.rocketIconsContainer = Ui.Node("RocketIcons", handler.mainContainer);
            handler.rocketIconTemplate = Ui.Image("RocketIcon", handler.mainContainer).gameObject;
            SpacePlanetView planetView = handler.mainContainer.AddComponent<SpacePlanetView>();
            planetView.planetContainer = Ui.Node("Planet", handler.mainContainer);
            planetView.availablePlanets = new List<PlanetData> { _assets.Planet };
            handler.spacePlanetView = planetView;
        }

        private static GameObject Logo(string name, GameObject parent)
        {
            GameObject logo = Ui.Node(name, parent, false);
            Ui.Image("Image", logo);
            return logo;
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using SpaceCraft.Host;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SpaceCraft.Tests
{
    // Genetics, logistics drones, trade, rockets to space and the departure endings, tried by a player at the
    // machines placed in front of the spawn point (the player faces +x; a machine's parts stand on its -x side).
    public class LogisticsTests
    {
        // The extractor turns a bee and two flowers into traits; the synthesizer combines the species and both
        // colours (not fewer) into a DNA sequence holding them; the incubator analyses it to bee larvae, grows them with
        // energy, locks its inventory while they grow, and the player cancels; analysed again, grown, they are larvae.
        [Fact]
        public void TraitsBecomeADnaSequenceThatTheIncubatorGrowsUntilCancelled()
        {
            using GameSession game = GameSession.Start("j24");
            // The incubator grows its larvae with energy, so a generator is placed before the
            // three machines.
            Place("EnergyGenerator1", new Vector3(495, 20, 505));
            WorldObject extractor = Place("DNAExtractor1", new Vector3(502, 20, 500));
            WorldObject synthetizer = Place("DNASynthetizer1", new Vector3(502, 20, 502));
            WorldObject incubator = Place("Incubator1", new Vector3(502.6f, 20, 498));
            game.RunFor(5f);
            Add("Bee1", extractor);
            Add("FlowerRed", extractor);
            Add("FlowerBlue", extractor);

            game.Tap("Action");
            game.RunFor(0.5f);
            Assert.True(game.Devices.Click("Extract"));
            game.RunFor(3f);
            Inventory extracted = InventoriesHandler.Instance.GetInventoryById(extractor.GetLinkedInventoryId());
            // The extractor's output order is pinned: second colour, first colour, then the
            // species.
            Assert.Equal(new[] { "ColorB", "ColorA", "Species" }, extracted.GetInsideWorldObjects().Select(wo => wo.GetGeneticTraitType().ToString()));
            // All three traits go to the backpack, because the synthesizer is fed from there.
            Move(game, "Container", "GeneticTrait", 3);
            game.Tap("Escape");
            // Look input is degrees divided by 0.12 (see the larvae test in the machines tests),
            // so -375 turns 45° toward +z, to the synthesizer at z 502.
            game.Devices.Look(-375, 0);
            game.RunFor(0.5f);
            game.Tap("Action");
            game.RunFor(0.5f);
            Move(game, "Backpack", "GeneticTrait", 2);
            // With only two of the three traits in, Synthetize must still be refused.
            Assert.False(game.Devices.Click("Synthetize"));
            Move(game, "Backpack", "GeneticTrait", 1);
            Assert.True(game.Devices.Click("Synthetize"));
            game.RunFor(0.5f);
            WorldObject sequence = InventoriesHandler.Instance.GetInventoryById(synthetizer.GetLinkedInventoryId()).GetInsideWorldObjects().Single();
            Assert.Equal(Color.red, GeneticTraitHandler.Instance.GetTraitFromSequence(sequence, DataConfig.GeneticTraitType.ColorA).GetColor());
            Assert.NotNull(GeneticTraitHandler.Instance.GetTraitFromSequence(sequence, DataConfig.GeneticTraitType.Species));
            Move(game, "Container", "DNASequence", 1);
            game.Tap("Escape");
            // 750 × 0.12 = 90°, from 45° toward +z to 45° toward -z, where the incubator stands at
            // z 498.
            game.Devices.Look(750, 0);
            game.RunFor(0.5f);
            game.Tap("Action");
            game.RunFor(0.5f);
            Move(game, "Backpack", "DNASequence", 1);
            game.RunFor(1f);
            Assert.True(game.Devices.Click("Analyse"));
            // Twelve seconds after Analyse the larvae group is linked and growth lies between 10
            // and 30.
            game.RunFor(12f);
            GrowthProxy growth = incubator.GetGameObject().GetComponent<GrowthProxy>();
            Assert.Equal("Bee1Larvae", incubator.GetGameObject().GetComponent<LinkedGroupsProxy>().GetLinkedGroups().Single().id);
            Assert.InRange(growth.GetGrowth(), 10f, 30f);
            // While the larvae grow, the inventory is locked, so clicking the sequence leaves it
            // in the incubator.
            Move(game, "Container", "DNASequence", 1);
            Assert.Equal(new[] { "DNASequence" }, Contents(incubator));

            // Cancelling must reset growth to 0, drop the linked larvae group and unlock the
            // inventory so the sequence can leave.
            Assert.True(game.Devices.Click("CancelCraft"));
            game.RunFor(1f);
            Assert.Equal(0f, growth.GetGrowth());
            Assert.Empty(incubator.GetGameObject().GetComponent<LinkedGroupsProxy>().GetLinkedGroups());
            Move(game, "Container", "DNASequence", 1);
            Assert.Empty(Contents(incubator));

            // The sequence goes back in for a second run that is not cancelled.
            Move(game, "Backpack", "DNASequence", 1);
            game.RunFor(1f);
            Assert.True(game.Devices.Click("Analyse"));
            game.RunFor(5f);
            // With the window closed, growth runs to its end. The incubator must then hold only
            // the larvae, with the sequence used up.
            game.Tap("Escape");
            Assert.True(game.RunUntil(() => Contents(incubator).SequenceEqual(new[] { "Bee1Larvae" }), 70f), "the incubator holds " + string.Join(",", Contents(incubator)));
            Assert.Empty(game.Exceptions);
        }

        // Clicks that many items of a group across, from the backpack or the container side of the open window.
        private static void Move(GameSession game, string side, string groupId, int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Click returns false when the chosen side shows no such item, and the message
                // then names the group. The pause lets each move land before the next click.
                Assert.True(game.Devices.Click(side + "/InventoryDisplayer(Clone)/Grid/" + groupId), side + " holds no " + groupId);
                game.RunFor(0.2f);
            }
        }

        // The player sets one container to supply iron and another to demand it; the drone leaves its station,
        // carries the iron across and comes back; the Logistics window counts them; the settings are saved and loaded.
        [Fact]
        public void DronesCarrySupplyToDemandAndTheSettingsAreSaved()
        {
            using GameSession game = GameSession.Start("j25");
            WorldObject station = DroneStation(game, 502.6f, 498);
            WorldObject supply = Place("Container2", new Vector3(502, 20, 500));
            WorldObject demand = Place("Container2", new Vector3(502, 20, 502));
            game.RunFor(5f);
            // Two iron: the demand must end with both and the supply with none.
            Add("Iron", supply, 2);

            // The container straight ahead becomes the supply, and the one 45° toward +z becomes
            // the demand.
            SetLogistics(game, "SupplySelector");
            game.Devices.Look(-375, 0);
            game.RunFor(0.5f);
            SetLogistics(game, "DemandSelector");
            // The drone leaves the station's inventory when it takes off, which must happen within
            // 5 s of the demand being set.
            Assert.True(game.RunUntil(() => Contents(station).Length == 0, 5f), "the drone stays docked");
            // Both iron must be delivered and the drone docked again within a minute.
            Assert.True(game.RunUntil(() => Contents(demand).Length == 2 && Contents(station).Length == 1, 60f), "demand holds " + string.Join(",", Contents(demand)));
            Assert.Empty(Contents(supply));

            // 90° the other way faces the station at z 498, whose window is the Logistics one.
            game.Devices.Look(750, 0);
            game.RunFor(0.5f);
            game.Tap("Action");
            game.RunFor(1.5f);
            // Each entry is the label, a space and the quantity, so an unlabelled line reads " 1".
            string[] lines = Object.FindFirstObjectByType<UiWindowLogistics>().GetComponentsInChildren<UiGroupLine>().Select(line => line.labelText.text + " " + line.quantityText.text).ToArray();
            Assert.Equal(new[] { " 1", "Supply 0", "Demand 0", "Supply 1", "Demand 1" }, lines);
            // The first Escape closes the window. The second opens the pause menu, which holds
            // Save.
            game.Tap("Escape");
            game.Tap("Escape");
            game.RunFor(0.5f);
            Assert.True(game.Devices.Click("UiWindowPause/Save"));
            Assert.Empty(game.Exceptions);

            using GameSession loaded = game.Restart("j25");
            // The supply and demand groups must come back from the save, not only the items.
            Assert.Contains(GroupsHandler.GetGroupViaId("Iron"), InventoriesHandler.Instance.GetInventoryById(supply.GetLinkedInventoryId()).GetLogisticEntity().GetSupplyGroups());
            Assert.Contains(GroupsHandler.GetGroupViaId("Iron"), InventoriesHandler.Instance.GetInventoryById(demand.GetLinkedInventoryId()).GetLogisticEntity().GetDemandGroups());
            Assert.Empty(loaded.Exceptions);
        }

        // Task priority: the one iron supplied goes to the demand of the highest priority that has room, whichever
        // demand was set first.
        [Fact]
        public void SuppliedItemGoesToTheDemandOfHighestPriorityWithRoom()
        {
            using GameSession game = GameSession.Start("priority");
            DroneStation(game, 502, 496);
            // Four containers stand in a row along x at z 502: supply, low, high and full.
            WorldObject[] containers = new[] { 500, 504, 506, 508 }.Select(x => Place("Container2", new Vector3(x, 20, 502))).ToArray();
            WorldObject supply = containers[0], low = containers[1], high = containers[2], full = containers[3];
            game.RunFor(5f);
            Add("Iron", supply);
            // The test expects the ten cobalt to leave full's demand, at priority 5, without room
            // for the iron.
            Add("Cobalt", full, 10);
            // High is set last, so the test fails if the drone serves demands in the order they
            // were set.
            SetLogistics(supply, true, 0);
            SetLogistics(low, false, 0);
            SetLogistics(full, false, 5);
            SetLogistics(high, false, 2);

            // The single iron must reach high (priority 2), not low (0).
            Assert.True(game.RunUntil(() => Contents(high).Length == 1, 60f), "nothing reached the high priority demand");
            Assert.Empty(Contents(low));
            Assert.Empty(Contents(supply));
            Assert.Empty(game.Exceptions);
        }

        // In the Trade window the player (5 tokens) adds two iron to buy and launches; the rocket flies while its
        // counter runs, sells the cobalt in the platform for tokens, buys the iron with them and lands back.
        [Fact]
        public void TradeRocketSellsForTokensBuysTheChosenGroupsAndLands()
        {
            using GameSession game = StartBeside("TradePlatform1", out WorldObject platform);
            Add("Cobalt", platform, 3);
            // Five tokens cover two iron at 2 each (4) but not a third (6).
            TokensHandler.Instance.SetTotalTokens(5);

            game.Tap("Action");
            game.RunFor(0.5f);
            UiWindowTrade window = Object.FindFirstObjectByType<UiWindowTrade>();
            UiGroupLine iron = window.GetComponentsInChildren<UiGroupLine>().Single();
            Assert.Equal("2", iron.labelText.text);
            game.Devices.Click("PlusMinus/Plus");
            game.Devices.Click("PlusMinus/Plus");
            // Two iron at the 2 shown on the line: 2 × 2 = 4 tokens.
            Assert.Equal("4", window.costTokens.text);
            game.Devices.Click("UiWindowTrade/RocketOnSite/Launch");
            // The rocket is taken from the machine before launch so it can be followed in flight.
            GameObject rocket = platform.GetGameObject().GetComponent<MachineTradePlatform>().rocket;
            game.RunFor(10f);
            Assert.True(rocket.transform.position.y > 100f, "rocket at " + rocket.transform.position);
            // Ten seconds in, nothing has been sold or bought yet.
            Assert.Equal(5, TokensHandler.Instance.GetTokensNumber());

            game.RunFor(130f);
            // 5 + 30 for the three cobalt − 4 for the two iron = 31. The all-time count takes only
            // the 30 earned.
            Assert.Equal(31, TokensHandler.Instance.GetTokensNumber());
            Assert.Equal(30, TokensHandler.Instance.GetAllTimeTokensNumber());
            Assert.Equal(new[] { "Iron", "Iron" }, Contents(platform));
            // The rocket lands back where it started, half a unit above the platform.
            Assert.Equal(platform.GetGameObject().transform.position + new Vector3(0, 0.5f, 0), rocket.transform.position);
            Assert.True(platform.GetGameObject().GetComponent<MachineTradePlatform>().IsRocketOnSite());
            Assert.Empty(game.Exceptions);
        }

        // Token arithmetic and auto-launch: switched on in its container window to launch when full, the platform sends
        // its rocket as the fourth item comes in; the rocket buys the chosen groups in order until one costs more than the tokens left.
        [Fact]
        public void FullPlatformLaunchesByItselfAndBuysWhatTheTokensAllow()
        {
            using GameSession game = StartBeside("TradePlatform1", out WorldObject platform);
            // 150 × 0.12 = 18° to the right, onto the platform's container screen.
            game.Devices.Look(150, 0);
            game.RunFor(0.5f);
            game.Tap("Action");
            game.RunFor(0.5f);
            Assert.True(game.Devices.Click("UiWindowContainer/AutoLaunch/On"));
            game.Tap("Escape");
            Group iron = GroupsHandler.GetGroupViaId("Iron");
            // Two iron are chosen directly on the machine, not through the Trade window.
            platform.GetGameObject().GetComponent<MachineTradePlatform>().SetMachineTradeLinkedGroups(new List<Group> { iron, iron });
            TokensHandler.Instance.SetTotalTokens(3);
            // Three keys leave the platform short of full, so the rocket stays.
            Add("WardenKey", platform, 3);
            game.RunFor(2f);
            Assert.True(platform.GetGameObject().GetComponent<MachineTradePlatform>().IsRocketOnSite());

            // The fourth key fills the platform, and the launch follows on its own.
            Add("WardenKey", platform);
            game.RunFor(130f);
            // With iron at 2 (trade test), going from 3 tokens to 1 means one iron was bought and
            // the keys sold for nothing. The second iron, at 2, costs more than the 1 left.
            Assert.Equal(1, TokensHandler.Instance.GetTokensNumber());
            Assert.Equal(new[] { "Iron" }, Contents(platform));
            Assert.Equal(0, platform.GetGameObject().GetComponent<SettingProxy>().GetSetting());
            Assert.Empty(game.Exceptions);
        }

        // A drone station with its drone docked, powered by an energy generator.
        private static WorldObject DroneStation(GameSession game, float x, float z)
        {
            // Every station in these tests is powered by the generator at 495,20,505.
            Place("EnergyGenerator1", new Vector3(495, 20, 505));
            WorldObject station = Place("DroneStation1", new Vector3(x, 20, z));
            game.RunFor(1f);
            // The drone is added once the station has had a second in the world.
            Add("Drone1", station);
            return station;
        }

        // What the logistic selector does: the container supplies or demands iron at that priority.
        private static void SetLogistics(WorldObject container, bool supply, int priority)
        {
            Inventory inventory = InventoriesHandler.Instance.GetInventoryById(container.GetLinkedInventoryId());
            LogisticEntity entity = inventory.GetLogisticEntity();
            if (supply)
            {
                entity.AddSupplyGroup(GroupsHandler.GetGroupViaId("Iron"));
            }
            else
            {
                entity.AddDemandGroup(GroupsHandler.GetGroupViaId("Iron"));
            }
            // Priority is set on the entity, not per group, so it holds for supply and demand
            // alike.
            entity.SetPriority(priority);
            InventoriesHandler.Instance.UpdateLogisticEntity(inventory);
        }

        // Opens the aimed container, its logistics, and adds iron with the selector.
        private static void SetLogistics(GameSession game, string selector)
        {
            game.Tap("Action");
            game.RunFor(0.5f);
            Assert.True(game.Devices.Click("Logistics/Open"));
            game.RunFor(0.1f);
            Assert.True(game.Devices.Click(selector + "/Add"));
            game.RunFor(0.1f);
            Assert.True(game.Devices.Click(selector + "/GroupList/Mask/Grid/Iron"));
            game.RunFor(0.1f);
            game.Tap("Escape");
            game.RunFor(0.5f);
        }


        private static string[] Contents(WorldObject container)
        {
            Inventory inventory = InventoriesHandler.Instance.GetInventoryById(container.GetLinkedInventoryId());
            // Group ids come back in inventory order, which callers compare with Assert.Equal.
            return inventory.GetInsideWorldObjects().Select(wo => wo.GetGroup().GetId()).ToArray();
        }

        // The launch button sends the rocket standing on the platform: it flies off and despawns, its item goes to the
        // space multiplier, whose oxygen multiplier rises; the Rockets window counts it; with nothing left it says so.
        [Fact]
        public void LaunchedRocketRaisesTheOxygenMultiplierAndIsListed()
        {
            using GameSession game = GameSession.Start("j27");
            // The rocket stands half a unit above the pad it is launched from.
            WorldObject rocket = Place("RocketOxygen1", new Vector3(504, 20.5f, 500.6f));
            Place("Launchpad1", new Vector3(504, 20, 500.6f));
            game.RunFor(5f);
            GameObject rocketObject = rocket.GetGameObject();

            game.Tap("Action");
            game.RunFor(5f);
            // Launched rockets go into the space multiplier. One oxygen rocket brings its oxygen
            // multiplier to 1, listed below as +100%.
            WorldObject multiplier = WorldObjectsHandler.Instance.GetFirstWorldObjectOfGroup(GroupsHandler.GetGroupViaId("SpaceMultiplierOxygen"));
            Assert.Equal(1f, multiplier.GetUnitMultiplier(DataConfig.WorldUnitType.Oxygen));
            Assert.Contains(rocket, InventoriesHandler.Instance.GetInventoryById(multiplier.GetLinkedInventoryId()).GetInsideWorldObjects());
            Assert.True(rocketObject.transform.position.y > 30f, "rocket at " + rocketObject.transform.position);
            game.RunFor(40f);
            // UnityEngine.Object's == treats a destroyed object as null, so this holds once the
            // rocket has despawned.
            Assert.True(rocketObject == null);

            // A second press finds nothing left on the pad.
            game.Tap("Action");
            game.RunFor(0.5f);
            Assert.StartsWith("Nothing to launch into space", Managers.GetManager<BaseHudHandler>().hoverText.text);
            // -280 × 0.12 = -33.6°, toward +z, onto the Rockets screen.
            game.Devices.Look(-280, 0);
            game.RunFor(0.5f);
            game.Tap("Action");
            game.RunFor(0.5f);
            UiGroupLine line = Object.FindFirstObjectByType<UiWindowRockets>().GetComponentsInChildren<UiGroupLine>().Single();
            Assert.Equal("1", line.quantityText.text);
            Assert.EndsWith("+100%", line.labelText.text);
            Assert.Empty(game.Exceptions);
        }

        // The Departure Platform window offers the Wardens ending when the platform holds the warden key; starting
        // it seats the player in the rising rocket, shows the ending's text, then the logos on the black screen and
        // returns to "Intro".
        [Fact]
        public void WardensEndingRunsToTheIntro()
        {
            using GameSession game = StartBeside("DeparturePlatform", out WorldObject platform);
            Add("WardenKey", platform);
            // Endings opens and closes the window itself, so the Action below opens it afresh.
            Assert.Equal("Wardens", Endings(game));

            game.Tap("Action");
            game.RunFor(0.5f);
            UiWindowDeparturePlatform window = Object.FindFirstObjectByType<UiWindowDeparturePlatform>();
            Assert.True(game.Devices.Click("EndingWardens"));
            // Counted from the click: at 20 s the window is gone and the player rides above y 40.
            // At 31 s the ending's text shows but not the game logo. At 45 s the studio logo
            // shows. At 52 s the Intro scene is active.
            game.RunFor(20f);
            Assert.False(window.gameObject.activeSelf);
            Assert.True(game.Player.transform.position.y > 40f, "player at " + game.Player.transform.position);
            game.RunFor(11f);
            Assert.Contains("Text: The Wardens' key opens the way beyond the stars.", game.Devices.Screen());
            Assert.False(BlackScreen.Instance.transform.Find("LogoGame").gameObject.activeSelf);
            game.RunFor(14f);
            Assert.True(BlackScreen.Instance.transform.Find("LogoStudio").gameObject.activeSelf);
            game.RunFor(7f);
            Assert.Equal("Intro", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Empty(game.Exceptions);
        }

        // The endings on Prime: Wardens asks for the warden key in the platform, Sentinel for the warden device's
        // explosion, Riley for the explosion, the golden effigy in the platform and 1000 tokens.
        [Fact]
        public void DepartureWindowOffersTheEndingsTheirConditionsAllow()
        {
            using GameSession game = StartBeside("DeparturePlatform", out WorldObject platform);
            Assert.Equal("", Endings(game));
            Add("GoldenEffigy", platform);
            TokensHandler.Instance.SetTotalTokens(1000);
            // The effigy and 1000 tokens alone do not offer Riley, which also needs the explosion.
            Assert.Equal("", Endings(game));

            StoryEventsHandler storyEvents = Managers.GetManager<StoryEventsHandler>();
            // Launching the story event directly gives the explosion's effect.
            storyEvents.LaunchSpecificStoryEventEvent(storyEvents.GetStoryEventDataViaId("WardenDeviceExplosion"));
            Assert.Equal("Sentinel Riley", Endings(game));
            // 999 tokens drop Riley, so it needs at least 1000.
            TokensHandler.Instance.SetTotalTokens(999);
            Add("WardenKey", platform);
            // Buttons keep a fixed order, with Sentinel before Wardens.
            Assert.Equal("Sentinel Wardens", Endings(game));
            Assert.Empty(game.Exceptions);
        }

        // The Warden device's trigger, after its delay, destroys it (its casing gone) and the Departure Platform window
        // then offers Sentinel, with no save edit.
        [Fact]
        public void WardenDevicesTriggerDestroysItAndSentinelIsOffered()
        {
            using GameSession game = StartBeside("DeparturePlatform", out WorldObject platform);
            // 3 m along +x from the device, with yaw -90 facing -x, straight at it.
            game.Player.SetPlayerPlacement(StoryPlacesBuilder.WardenDevicePosition + new Vector3(3, 0, 0), Quaternion.Euler(0, -90, 0), true);
            game.RunFor(0.5f);
            Assert.Contains("HoverText: Trigger", game.Devices.Screen());
            game.Tap("Action");
            game.RunFor(3f);
            // Three seconds cover the trigger's delay, after which the casing is hidden.
            Assert.False(GameObject.Find("WardenDevice").transform.Find("Casing").gameObject.activeSelf);

            // Back at the spawn point facing +x, the platform's screen is straight ahead again.
            game.Player.SetPlayerPlacement(PlanetSceneBuilder.SpawnPoint, Quaternion.Euler(0, 90, 0), true);
            game.RunFor(0.5f);
            Assert.Equal("Sentinel", Endings(game));
            Assert.Empty(game.Exceptions);
        }

        // The endings the Departure Platform window shows, opened at the platform's screen.
        private static string Endings(GameSession game)
        {
            game.Tap("Action");
            game.RunFor(0.5f);
            UiWindowDeparturePlatform window = Object.FindFirstObjectByType<UiWindowDeparturePlatform>();
            // Button captions are joined by spaces, so a window with no buttons gives the empty
            // string.
            string shown = string.Join(" ", window.GetComponentsInChildren<Button>().Select(button => button.GetComponentInChildren<TMP_Text>().text));
            game.Tap("Escape");
            game.RunFor(0.5f);
            return shown;
        }

        // A new game with the machine placed where its middle part (a screen) is straight ahead of the player.
        private static GameSession StartBeside(string groupId, out WorldObject machine)
        {
            // The session is named after the machine's group.
            GameSession game = GameSession.Start(groupId);
            machine = Place(groupId, new Vector3(504, 20, 499.4f));
            game.RunFor(5f);
            return game;
        }

        private static void Add(string groupId, WorldObject container, int count = 1)
        {
            Inventory inventory = InventoriesHandler.Instance.GetInventoryById(container.GetLinkedInventoryId());
            for (int i = 0; i < count; i++)
            {
                InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId(groupId), inventory);
            }
        }

        private static WorldObject Place(string groupId, Vector3 position)
        {
            WorldObject worldObject = WorldObjectsHandler.Instance.CreateNewWorldObject(GroupsHandler.GetGroupViaId(groupId));
            // The position is set before instantiating, so the game object appears there.
            worldObject.SetPositionAndRotation(position, Quaternion.identity);
            WorldObjectsHandler.Instance.InstantiateWorldObject(worldObject);
            return worldObject;
        }
    }
}

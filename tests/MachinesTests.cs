/*
 * Boots whole game sessions from hand-built save strings and checks how the machines in them
 * behave: ore extractors, auto-crafter, disintegrator, destructor, optimizer fuses, growers,
 * butterfly farm, wild spawner and larvae. Each test builds a save with Save, Wo and Inv and loads
 * it with GameSession.StartWithSaveFile. It then steers the player through simulated input (Move,
 * Look, Tap, Click) and advances game time with RunFor or RunUntil. Finally it reads inventories
 * through Contents and the written save through SaveFromPauseMenu. A Wo's inventory argument must
 * match an Inv id, and Inv lists Wo numbers, so the two helpers must agree on numbering.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SpaceCraft.Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace SpaceCraft.Tests
{
    // Machines placed in a save file run from the start on the energy of the save's generators; the player
    // opens them and saves from the pause menu.
    public class MachinesTests : System.IDisposable
    {
        // The tests after these draw unseeded again.
        public void Dispose()
        {
            // xUnit makes a new instance of this class for each test and disposes it afterwards,
            // so reseeding Unity's generator from the tick count here undoes any fixed seed a test
            // set.
            Random.InitState(System.Environment.TickCount);
        }

        /// <summary>
        /// Heat 200000 in the save is what lets extractor 10 mine stage extras here. The test that
        /// saves heat 0 expects no Titanium at all.
        /// </summary>
        [Fact]
        public void OreExtractorsMineTheirOresTheVeinsTheStageExtrasAndTheOreChosenInTheirWindow()
        {
            // A fixed seed makes the extractors' random draws repeat from run to run, so the exact
            // ore sets asserted below hold.
            Random.InitState(18);
            using GameSession game = GameSession.StartWithSaveFile("j18", Save(200000,
                new[] { Wo(1, "EnergyGenerator1", "510,20,490"), Wo(2, "EnergyGenerator1", "512,20,490"), Wo(3, "OreExtractor2", "532,20,500", 10), Wo(4, "OreExtractor3", "528,20,500", 11) },
                Inv(10, 12), Inv(11, 12)));
            // The player must have joined before any input, or the moves below would act on
            // nothing.
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            // A few seconds more let the world settle before the player starts walking.
            game.RunFor(3f);
            // Walking forward is stopped by the x position rather than by a timer, so frame timing
            // cannot over- or undershoot the spot in front of the extractors.
            game.Devices.Move(0, 1);
            Assert.True(game.RunUntil(() => game.Player.transform.position.x > 524.5f, 10f));
            // Stopping and waiting half a second leaves the player still, so the action below hits
            // a stable target.
            game.Devices.Move(0, 0);
            game.RunFor(0.5f);

            // The action opens the group selector of the extractor in front of the player. Its
            // inventory is 11, the one asserted to hold only Iridium.
            game.Tap("Action");
            UiWindowGroupSelector window = (UiWindowGroupSelector)Managers.GetManager<WindowsHandler>().GetWindowViaUiId(DataConfig.UiType.GroupSelector);
            Assert.True(window.gameObject.activeSelf);
            // Opening the Selected slot shows the list of ores, and clicking Iridium links that
            // group to the machine.
            Assert.True(game.Devices.Click("UiWindowGroupSelector/GroupSelector/Selected"));
            Assert.True(game.Devices.Click("List/GroupList/Mask/Grid/Iridium"));
            // Screen() returns the text of what is drawn, so a Contains check on it confirms the
            // choice is displayed.
            Assert.Contains("Selected: item Iridium", game.Devices.Screen());
            // Escape closes the window. The machine's own screen then shows the chosen item.
            game.Tap("Escape");
            Assert.Contains("MachineScreen: item Iridium", game.Devices.Screen());
            // The 490 s are enough for extractor 10 to fill all 12 slots of its inventory.
            game.RunFor(490f);

            // Extractor 10 ends up with three distinct ores: Iron, Titanium (a stage extra at this
            // heat) and Iridium. Only their set is compared, not their order or count.
            Assert.Equal(new[] { "Iridium", "Iron", "Titanium" }, Contents(10).Distinct().OrderBy(id => id));
            // Twelve items means the inventory of size 12 is full.
            Assert.Equal(12, Contents(10).Count);
            Assert.NotEmpty(Contents(11));
            // The extractor whose window chose Iridium mines nothing else.
            Assert.All(Contents(11), id => Assert.Equal("Iridium", id));
            string saved = SaveFromPauseMenu(game, "j18");
            // The chosen ore is stored in the machine's liGrps field of the save.
            Assert.Contains("\"liGrps\":\"Iridium\"", saved);
            Assert.Empty(game.Exceptions);
        }

        /// <summary>
        /// Crafter 10 (size 8) draws Silicon from container 11 (Wo 4 and 5) and from Wo 6 on the
        /// ground about 4.2 m away. Wo 7 at 540,20,540 is out of range. Three capsules out of three
        /// Silicons in range shows each capsule used one.
        /// </summary>
        [Fact]
        public void AutoCrafterCraftsTheItemChosenInItsWindowFromItemsAndContainersInRange()
        {
            using GameSession game = GameSession.StartWithSaveFile("j19", Save(0,
                new[]
                {
                    Wo(1, "EnergyGenerator1", "510,20,490"), Wo(2, "AutoCrafter1", "503,20,500", 10), Wo(3, "Container1", "510,20,505", 11),
                    Wo(4, "Silicon", "0,0,0"), Wo(5, "Silicon", "0,0,0"), Wo(6, "Silicon", "506,20,497"), Wo(7, "Silicon", "540,20,540")
                },
                Inv(10, 8), Inv(11, 16, 4, 5)));
            // Heat is 0 here, since nothing in this test depends on stage.
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            game.RunFor(3f);

            // The action opens the crafter's group selector, whose container section lists the
            // containers in range.
            game.Tap("Action");
            UiWindowGroupSelector window = (UiWindowGroupSelector)Managers.GetManager<WindowsHandler>().GetWindowViaUiId(DataConfig.UiType.GroupSelector);
            // The container text is shown only for an auto-crafter's window, so this also confirms
            // which window opened.
            Assert.True(window.textAutoCrafterContainer.activeSelf);
            Assert.Contains("GroupDisplayer(Clone): item Container1", game.Devices.Screen());
            Assert.True(game.Devices.Click("UiWindowGroupSelector/GroupSelector/Selected"));
            Assert.True(game.Devices.Click("List/GroupList/Mask/Grid/OxygenCapsule1"));
            // Five seconds into crafting, the fill image must be partly filled, neither empty nor
            // done, so the bounds 0.01 to 0.99 exclude both ends.
            game.RunFor(5f);
            Assert.True(window.loadingAutoCrafterImage.gameObject.activeSelf);
            Assert.InRange(window.loadingAutoCrafterImage.fillAmount, 0.01f, 0.99f);
            // Closing the window must not stop crafting. The machine screen still shows the chosen
            // capsule.
            game.Tap("Escape");
            Assert.Contains("MachineScreen: item OxygenCapsule1", game.Devices.Screen());
            // The 40 s let the crafter use up all three Silicons in range.
            game.RunFor(40f);

            // Exactly three capsules, with nothing else, means the crafter stopped once no Silicon
            // in range was left.
            Assert.Equal(new[] { "OxygenCapsule1", "OxygenCapsule1", "OxygenCapsule1" }, Contents(10));
            // The container's two Silicons were taken out of it, not copied.
            Assert.Empty(Contents(11));
            // The one Silicon left from the save is Wo 7, beyond the crafter's range.
            Assert.Single(WorldObjectsHandler.Instance.GetAllWorldObjects().Values, wo => wo.GetGroup().GetId() == "Silicon" && wo.GetId() >= 200000000); // not the planet's rocks
            // The save's crafted-object counter went from 0 to 3, one for each capsule.
            Assert.Contains("\"craftedObjects\":3", SaveFromPauseMenu(game, "j19"));
            Assert.Empty(game.Exceptions);
        }

        /// <summary>
        /// Disintegrator 10 (size 4) takes its input from its main inventory and puts the
        /// ingredients in secondary inventory 11, given through the siIds argument "11".
        /// </summary>
        [Fact]
        public void DisintegratorBreaksItemsIntoTheirIngredients()
        {
            using GameSession game = GameSession.StartWithSaveFile("j20", Save(0,
                new[] { Wo(1, "EnergyGenerator1", "510,20,490"), Wo(2, "Disintegrator1", "503,20,500", 10, "", "11"), Wo(3, "OxygenTank1", "0,0,0"), Wo(4, "Backpack1", "0,0,0"), Wo(5, "Iron", "0,0,0") },
                Inv(10, 4, 3, 4, 5), Inv(11, 4)));
            // No wait for the player is needed before this run, because the machine works from
            // boot without any input.
            game.RunFor(25f);

            // The tank and the backpack are broken down. The Iron is left in the input, so raw
            // resources are kept as they are.
            Assert.Equal(new[] { "Iron" }, Contents(10));
            // Ingredients of the tank and backpack fill the 4 slots of inventory 11: one Cobalt
            // and three Iron.
            Assert.Equal(new[] { "Cobalt", "Iron", "Iron", "Iron" }, Contents(11).OrderBy(id => id));
            // This look aims the player's action at the disintegrator's output block.
            game.Devices.Look(0, 100);
            game.RunFor(0.1f);
            game.Tap("Action");
            // The opened inventory block lists the Cobalt from the output.
            Assert.Contains("InventoryBlock(Clone): item Cobalt", game.Devices.Screen());
            game.Tap("Escape");
            // Only the start of inventory 11's entry is matched, which confirms the output
            // inventory is written to the save.
            Assert.Contains("{\"id\":11,\"woIds\":\"", SaveFromPauseMenu(game, "j20"));
            Assert.Empty(game.Exceptions);
        }

        // Switched on in its container window (AutoDestroy), the destructor destroys all it holds as the item that fills
        // it comes in; switched off it keeps what comes in, and its button destroys that.
        [Fact]
        public void DestructorEmptiesItselfWhenFullWithItsSwitchOnAndByItsButton()
        {
            using GameSession game = GameSession.StartWithSaveFile("j20destructor", Save(0,
                new[] { Wo(1, "Destructor1", "504,20,500", 10), Wo(2, "Iron", "0,0,0"), Wo(3, "Iron", "0,0,0"), Wo(4, "Iron", "0,0,0") },
                Inv(10, 4, 2, 3, 4)));
            // The player must be in the game before items can be added to the backpack.
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            game.RunFor(3f);
            // The Iron and Cobalt added here are what the player moves into the destructor by
            // clicking.
            Inventory backpack = game.Player.GetPlayerBackpack().GetInventory();
            InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId("Iron"), backpack);
            InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId("Cobalt"), backpack);

            // This look aims the action at the destructor, which the test places at 504,20,500.
            game.Devices.Look(0, -150);
            game.RunFor(0.5f);
            game.Tap("Action");
            // With AutoDestroy on, clicking Iron in the backpack moves it in as the fourth item of
            // a size-4 inventory, which fills it and triggers the destroy.
            Assert.True(game.Devices.Click("UiWindowContainer/AutoDestroy/On"));
            Assert.True(game.Devices.Click("Backpack/InventoryDisplayer(Clone)/Grid/Iron"));
            game.RunFor(0.5f);
            // All four Irons are gone, the three from the save and the one moved in.
            Assert.Empty(Contents(10));
            Assert.True(game.Devices.Click("UiWindowContainer/AutoDestroy/Off"));
            // With AutoDestroy off, the Cobalt stays even though nothing else is destroyed.
            Assert.True(game.Devices.Click("Backpack/InventoryDisplayer(Clone)/Grid/Cobalt"));
            game.RunFor(0.5f);
            Assert.Equal(new[] { "Cobalt" }, Contents(10));
            game.Tap("Escape");
            // The opposite look aims at the destroy button, whose hover text is checked before
            // pressing.
            game.Devices.Look(0, 150);
            game.RunFor(0.5f);
            Assert.Contains("HoverText: Destroy the contents", game.Devices.Screen());
            game.Tap("Action");
            game.RunFor(0.5f);

            Assert.Empty(Contents(10));
            // The emptied inventory is saved with an empty woIds and its size of 4 kept.
            Assert.Contains("{\"id\":10,\"woIds\":\"\",\"size\":4}", SaveFromPauseMenu(game, "j20destructor"));
            Assert.Empty(game.Exceptions);
        }

        /// <summary>
        /// Optimizer 5 near 503,20,500 holds FuseHeat1 and FuseProduction1. Optimizer 13 near
        /// 503,20,470 holds FusePressure1 beside Drill1. Heaters 8 and 9 and extractor 11 are close
        /// to optimizer 5. Heater 10 and extractor 12 are farther away. Four generators supply the
        /// energy.
        /// </summary>
        [Fact]
        public void OptimizerFusesBoostTheNearestMachinesInRangeUntilRemoved()
        {
            using GameSession game = GameSession.StartWithSaveFile("j21", Save(0,
                new[]
                {
                    Wo(1, "EnergyGenerator1", "510,20,490"), Wo(2, "EnergyGenerator1", "512,20,490"), Wo(3, "EnergyGenerator1", "514,20,490"), Wo(4, "EnergyGenerator1", "516,20,490"),
                    Wo(5, "Optimizer1", "503,20,500", 10), Wo(6, "FuseHeat1", "0,0,0"), Wo(7, "FuseProduction1", "0,0,0"),
                    Wo(8, "Heater1", "505,20,503"), Wo(9, "Heater1", "507,20,503"), Wo(10, "Heater1", "515,20,503"),
                    Wo(11, "OreExtractor1", "503,20,506", 11), Wo(12, "OreExtractor1", "503,20,525", 12),
                    Wo(13, "Optimizer1", "503,20,470", 14), Wo(14, "FusePressure1", "0,0,0"), Wo(15, "Drill1", "506,20,470")
                },
                Inv(10, 2, 6, 7), Inv(11, 12), Inv(12, 12), Inv(14, 2, 14)));
            // No player input comes before the 110 s, so everything is measured from boot.
            game.RunFor(110f);

            WorldUnit heat = Managers.GetManager<WorldUnitsHandler>().GetUnit(DataConfig.WorldUnitType.Heat);
            // Worked from 0.3 per heater: heaters 8 and 9 doubled give 0.3×2×2 = 1.2, and heater
            // 10 unboosted adds 0.3, for 1.5. The third argument compares to 3 decimals.
            Assert.Equal(0.3f * 2 * 2 + 0.3f, heat.GetCurrentValuePersSec(), 3);
            // The drill's 0.2 is doubled by the pressure fuse, giving 0.4.
            Assert.Equal(0.2f * 2, Managers.GetManager<WorldUnitsHandler>().GetUnit(DataConfig.WorldUnitType.Pressure).GetCurrentValuePersSec(), 3);
            // Extractor 11, boosted by the production fuse, mined 5 in the time extractor 12 mined
            // 2.
            Assert.Equal(5, Contents(11).Count);
            Assert.Equal(2, Contents(12).Count);

            // The action opens optimizer 5's container, from which the heat fuse is clicked out.
            game.Tap("Action");
            Assert.True(game.Devices.Click("Container/InventoryDisplayer(Clone)/Grid/FuseHeat1"));
            game.Tap("Escape");
            game.RunFor(2f);
            // The clicked fuse went into the backpack, and nothing else did.
            Assert.Equal(new[] { "FuseHeat1" }, game.Player.GetPlayerBackpack().GetInventory().GetInsideWorldObjects().Select(wo => wo.GetGroup().GetId()));
            // Without the heat fuse, all three heaters give 0.3 each, for 0.9. This shows the
            // boost is lifted, not kept.
            Assert.Equal(0.3f * 3, heat.GetCurrentValuePersSec(), 3);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void TakingTheOptimizersLastFuseOutTakesItsBoostOffTheEnergyAtOnce()
        {
            using GameSession game = GameSession.StartWithSaveFile("lastfuse", Save(0,
                new[]
                {
                    Wo(1, "EnergyGenerator1", "510,20,490"), Wo(2, "Optimizer1", "503,20,500", 10), Wo(3, "FuseEnergy1", "0,0,0"),
                    Wo(4, "Heater1", "505,20,510"), Wo(5, "Heater1", "507,20,510")
                },
                Inv(10, 2, 3)));
            // Two heaters run on one generator only while FuseEnergy1 boosts the energy, so there
            // is enough energy at first.
            game.RunFor(10f);
            Assert.True(Managers.GetManager<RequireEnergyHandler>().HasEnoughEnergy());

            game.Tap("Action");
            Assert.True(game.Devices.Click("Container/InventoryDisplayer(Clone)/Grid/FuseEnergy1"));
            game.Tap("Escape");
            // No RunFor comes between closing the window and this check, so the energy total must
            // drop within the click itself.
            Assert.False(Managers.GetManager<RequireEnergyHandler>().HasEnoughEnergy());
            Assert.Empty(game.Exceptions);
        }

        /// <summary>
        /// Grower 10 (size 1) holds a seed. Incubator 11 holds a Growable and links the
        /// Vegetable0Seed group. Hive 12 holds a larva and hive 13 is empty.
        /// </summary>
        [Fact]
        public void GrowersGrowAGrabbedVegetableConvertAtFullGrowthAndMakeInsectsFromTheirInventory()
        {
            using GameSession game = GameSession.StartWithSaveFile("j22", Save(0,
                new[]
                {
                    Wo(1, "EnergyGenerator1", "510,20,490"), Wo(2, "VegetableGrower1", "503,20,500", 10), Wo(3, "Vegetable0Seed", "0,0,0"),
                    Wo(4, "SeedIncubator1", "510,20,510", 11, "Vegetable0Seed"), Wo(5, "Vegetable0Growable", "0,0,0"),
                    Wo(6, "Beehive1", "515,20,490", 12), Wo(7, "Bee1Larvae", "0,0,0"), Wo(8, "Beehive1", "520,20,490", 13)
                },
                Inv(10, 1, 3), Inv(11, 2, 5), Inv(12, 2, 7), Inv(13, 2)));
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            // The wait ends once a Vegetable0Growable has a game object in the world, which means
            // the grower's vegetable is out.
            Assert.True(game.RunUntil(() => WorldObjectsHandler.Instance.GetAllWorldObjects().Values.Any(wo => wo.GetGroup().GetId() == "Vegetable0Growable" && wo.GetGameObject() != null), 60f));
            // The test expects the insect rate to be 0.5 × 2 to 3 decimals, with one larva in hive
            // 12 and none in hive 13.
            Assert.Equal(0.5f * 2, Managers.GetManager<WorldUnitsHandler>().GetUnit(DataConfig.WorldUnitType.Insects).GetCurrentValuePersSec(), 3);

            game.RunFor(1f);
            // After a second the player's hover text shows the vegetable, so the action below
            // grabs it.
            Assert.Contains("ItemName: Vegetable", game.Devices.Screen());
            game.Tap("Action");
            game.RunFor(1f);
            // The grabbed vegetable lands in the backpack as the only item.
            Assert.Equal(new[] { "Vegetable0Growable" }, game.Player.GetPlayerBackpack().GetInventory().GetInsideWorldObjects().Select(wo => wo.GetGroup().GetId()));
            // Whether the seed returns to the grower is not fixed here. The check below only needs
            // the grower's contents and whether Wo 3 (id 205000003) still exists to agree.
            bool seedBack = Contents(10).Count == 1;
            Assert.Equal(seedBack, WorldObjectsHandler.Instance.GetWorldObjectViaId(205000003) != null);
            game.RunFor(30f);
            // After 30 s the incubator turned its Growable into one Vegetable0Seed.
            Assert.Equal(new[] { "Vegetable0Seed" }, Contents(11));
            WorldObject incubator = WorldObjectsHandler.Instance.GetWorldObjectViaId(205000004);
            // Conversion cleared the incubator's linked groups and reset its growth below 10.
            Assert.Empty(incubator.GetLinkedGroups());
            Assert.True(incubator.GetGrowth() < 10);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void OutsideGrowerGrowsVegetablesOnTheGroundAroundItThatThePlayerGrabs()
        {
            using GameSession game = GameSession.StartWithSaveFile("j22outside", Save(0,
                new[] { Wo(1, "EnergyGenerator1", "510,20,490"), Wo(2, "OutsideGrower1", "509,20,502", 10), Wo(3, "Vegetable0Seed", "0,0,0") },
                Inv(10, 2, 3)));
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            game.RunFor(30f);
            // The 30 s let the outside grower put three vegetables on the ground around it.
            Assert.Equal(3, VegetablesOnTheGround());

            game.Devices.Move(0, 1);
            game.RunFor(1f);
            game.Devices.Move(0, 0);
            // A short walk and this downward look aim the action at one of the vegetables.
            game.Devices.Look(0, -260);
            game.RunFor(1f);
            Assert.Contains("ItemName: Vegetable", game.Devices.Screen());
            game.Tap("Action");
            game.RunFor(1f);
            Assert.Equal(new[] { "Vegetable0Growable" }, game.Player.GetPlayerBackpack().GetInventory().GetInsideWorldObjects().Select(wo => wo.GetGroup().GetId()));
            // Grabbing took one off the ground, leaving two.
            Assert.Equal(2, VegetablesOnTheGround());
            game.RunFor(30f);
            // Another 30 s regrow the grabbed one, back to three.
            Assert.Equal(3, VegetablesOnTheGround());
            // Splitting on the group id gives one more part than the number of matches, hence the
            // minus 1. The 4 are three on the ground plus one in the backpack.
            Assert.Equal(4, SaveFromPauseMenu(game, "j22outside").Split("\"gId\":\"Vegetable0Growable\"").Length - 1);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void ButterflyFarmLarvaeAddButterfliesToItsFlockUntilTakenOut()
        {
            using GameSession game = GameSession.StartWithSaveFile("j23", Save(0,
                new[] { Wo(1, "ButterflyFarm1", "503,20,500", 10), Wo(2, "Butterfly1Larvae", "0,0,0"), Wo(3, "Butterfly1Larvae", "0,0,0") },
                Inv(10, 2, 2, 3)));
            // The farm's flock appears only once the session runs, so the count waits for the
            // player to join.
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            game.RunFor(3f);
            // Two larvae give 6 butterflies within 10 m of the farm.
            Assert.Equal(6, ButterfliesAbout(new Vector3(503, 20, 500)));

            game.Tap("Action");
            Assert.True(game.Devices.Click("Container/InventoryDisplayer(Clone)/Grid/Butterfly1Larvae"));
            game.Tap("Escape");
            game.RunFor(1f);
            // Taking one larva out leaves 3, so each larva accounts for 3.
            Assert.Equal(3, ButterfliesAbout(new Vector3(503, 20, 500)));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void WildSpawnerFillsItsHerdWithDnaSequencesOfItsSpeciesEachWithOneOfItsColours()
        {
            using GameSession game = GameSession.StartWithSaveFile("j23wild", Save(0, new string[0]));
            // The save holds no world objects besides the pod, so the herd and its sequences come
            // from the wild spawner itself.
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            game.RunFor(2f);

            // The herd is looked up at the fixed id WildAnimalPrefabs.SpotId and holds its DNA
            // sequences in its linked inventory.
            WorldObject herd = WorldObjectsHandler.Instance.GetWorldObjectViaId(WildAnimalPrefabs.SpotId);
            List<WorldObject> sequences = InventoriesHandler.Instance.GetInventoryById(herd.GetLinkedInventoryId()).GetInsideWorldObjects().ToList();
            Assert.All(sequences, sequence => Assert.Equal("DNASequence", sequence.GetGroup().GetId()));
            // Each sequence's traits are joined as "type value colour". Both share species trait 0
            // and differ in ColorA, red and blue, in that order.
            Assert.Equal(new[] { "Species 0 RGBA(0.000, 0.000, 0.000, 1.000), ColorA 0 RGBA(1.000, 0.000, 0.000, 1.000)", "Species 0 RGBA(0.000, 0.000, 0.000, 1.000), ColorA 0 RGBA(0.000, 0.000, 1.000, 1.000)" },
                sequences.Select(sequence => string.Join(", ", InventoriesHandler.Instance.GetInventoryById(sequence.GetLinkedInventoryId()).GetInsideWorldObjects().Select(trait => trait.GetGeneticTraitType() + " " + trait.GetGeneticTraitValue() + " " + trait.GetColor()))));
            Assert.Contains("\"gId\":\"DNASequence\"", SaveFromPauseMenu(game, "j23wild"));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void LarvaeAppearAroundThePlayerOutsideAndTheNearestIsGrabbed()
        {
            using GameSession game = LarvaeAround(500000, 2f);
            // The nearest larva comes first, so larvae[0] is the target.
            List<WorldObject> larvae = LarvaeOnTheGround(game);
            // With heat 500000 and a 2 s walk out, between 1 and 5 larvae are expected within 20
            // m.
            Assert.InRange(larvae.Count, 1, 5);
            Vector3 to = larvae[0].GetPosition() - game.Player.transform.position;
            // Atan2(x, z) times 57.29578 (degrees per radian) gives the larva's bearing, minus the
            // player's yaw. Adding 540, taking mod 360 and subtracting 180 wraps the turn into
            // −180..180, for example a bearing of −170 with a yaw of 170 gives 20. Dividing by
            // 0.12 turns degrees into Look units.
            game.Devices.Look(((System.MathF.Atan2(to.x, to.z) * 57.29578f - game.Player.transform.eulerAngles.y + 540) % 360 - 180) / 0.12f, 0);
            game.Devices.Move(0, 1);
            // The player walks toward the larva until within 2.5 m. The 10 s bound fails the test
            // if it is never reached.
            Assert.True(game.RunUntil(() => Vector3.Distance(larvae[0].GetPosition(), game.Player.transform.position) < 2.5f, 10f));
            game.Devices.Move(0, 0);
            Assert.True(game.RunUntil(() =>
            {
                // Each time the condition is checked the view tilts down by 15 more, until the
                // hover text shows an item whose name starts with B.
                game.Devices.Look(0, -15);
                return game.Devices.Screen().Contains("ItemName: B");
            }, 10f));
            game.RunFor(1f);
            // A second later the hover must name the butterfly larvae fully, not just any B item.
            Assert.Contains("ItemName: Butterfly larvae", game.Devices.Screen());
            game.Tap("Action");
            game.RunFor(1f);
            Assert.Equal(new[] { "Butterfly1Larvae" }, game.Player.GetPlayerBackpack().GetInventory().GetInsideWorldObjects().Select(wo => wo.GetGroup().GetId()));
            Assert.Empty(game.Exceptions);
        }

        // In the pod, no more larvae than the one the first placement may put before the player is known to be inside.
        [Fact]
        public void NoLarvaeBeforeTheirStageNorInThePod()
        {
            // Heat 0 means no larvae at all, even outside after the walk.
            using (GameSession game = LarvaeAround(0, 2f))
            {
                Assert.Empty(LarvaeOnTheGround(game));
            }
            using GameSession inThePod = LarvaeAround(500000, 0f);
            Assert.True(inThePod.Player.GetComponent<PlayerDirectEnvironment>().GetIsInLivable());
            // The one larva allowed is the one the first placement may put before the player is
            // known to be inside.
            Assert.InRange(LarvaeOnTheGround(inThePod).Count, 0, 1);
        }

        // The player walks that long out of the pod, with that much heat, and stays there 20 s.
        private static GameSession LarvaeAround(float heat, float walk)
        {
            // All callers share the save name "larvae". The caller owns the returned session and
            // must dispose it.
            GameSession game = GameSession.StartWithSaveFile("larvae", Save(heat, new string[0]));
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            game.Devices.Move(0, 1);
            game.RunFor(walk);
            game.Devices.Move(0, 0);
            game.RunFor(20f);
            return game;
        }

        // The larvae on the ground within 20 m of the player, the nearest first.
        private static List<WorldObject> LarvaeOnTheGround(GameSession game)
        {
            Vector3 player = game.Player.transform.position;
            // A world object with no game object is not in the world, for example one inside an
            // inventory, so such objects are skipped. The 20 m cut-off keeps the count local to
            // the player.
            return WorldObjectsHandler.Instance.GetAllWorldObjects().Values.Where(wo => wo.GetGroup().GetId() == "Butterfly1Larvae" && wo.GetGameObject() != null && Vector3.Distance(wo.GetPosition(), player) <= 20)
                .OrderBy(wo => Vector3.Distance(wo.GetPosition(), player)).ToList();
        }

        /// <summary>
        /// With heat 0, extractor 10 (size 2) already holds 2 Irons. The disintegrator's output 13
        /// (size 1) already holds an Iron, and crafter 14 (size 1) already holds a capsule. So each
        /// is full before it starts.
        /// </summary>
        [Fact]
        public void MachinesStopWhenFullAndExtractorsMineStageExtrasOnlyOnceReached()
        {
            using GameSession game = GameSession.StartWithSaveFile("full", Save(0,
                new[]
                {
                    Wo(1, "EnergyGenerator1", "510,20,490"), Wo(2, "EnergyGenerator1", "512,20,490"), Wo(3, "EnergyGenerator1", "514,20,490"),
                    Wo(4, "OreExtractor1", "505,20,510", 10), Wo(5, "Iron", "0,0,0"), Wo(6, "Iron", "0,0,0"), Wo(7, "OreExtractor2", "530,20,500", 11),
                    Wo(8, "Disintegrator1", "505,20,520", 12, "", "13"), Wo(9, "OxygenTank1", "0,0,0"), Wo(10, "Iron", "0,0,0"),
                    Wo(11, "AutoCrafter1", "520,20,480", 14, "OxygenCapsule1"), Wo(12, "OxygenCapsule1", "0,0,0"), Wo(13, "Silicon", "522,20,480")
                },
                Inv(10, 2, 5, 6), Inv(11, 12), Inv(12, 4, 9), Inv(13, 1, 10), Inv(14, 1, 12)));
            // The 250 s would be enough for every machine to act if none were full.
            game.RunFor(250f);

            // The full extractor mined nothing more.
            Assert.Equal(2, Contents(10).Count);
            Assert.Equal(6, Contents(11).Count);
            // Extractor 11 did mine, but at heat 0 no Titanium, the stage extra, appears.
            Assert.DoesNotContain("Titanium", Contents(11));
            // With its output full, the disintegrator left the tank unbroken.
            Assert.Equal(new[] { "OxygenTank1" }, Contents(12));
            // The full crafter left the Silicon at 522,20,480 untaken.
            Assert.Contains(WorldObjectsHandler.Instance.GetAllWorldObjects().Values, wo => wo.GetGroup().GetId() == "Silicon");
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void MachinesDoNothingWithoutEnoughEnergy()
        {
            using GameSession game = GameSession.StartWithSaveFile("noenergy", Save(0,
                new[]
                {
                    Wo(1, "EnergyGenerator1", "510,20,490"), Wo(2, "OreExtractor1", "505,20,510", 10), Wo(3, "OreExtractor2", "530,20,500", 11),
                    Wo(4, "Disintegrator1", "505,20,520", 12, "", "13"), Wo(5, "OxygenTank1", "0,0,0"),
                    Wo(6, "AutoCrafter1", "520,20,480", 14, "OxygenCapsule1"), Wo(7, "Silicon", "522,20,480"),
                    Wo(8, "OutsideGrower1", "509,20,502", 15), Wo(9, "Vegetable0Seed", "0,0,0")
                },
                Inv(10, 12), Inv(11, 12), Inv(12, 4, 5), Inv(13, 4), Inv(14, 4), Inv(15, 2, 9)));
            // One generator cannot power all these machines, so over 130 s each stays as it was
            // loaded.
            game.RunFor(130f);

            Assert.Empty(Contents(10));
            Assert.Empty(Contents(11));
            Assert.Equal(new[] { "OxygenTank1" }, Contents(12));
            // The crafter made nothing, so its inventory 14 stays empty.
            Assert.Empty(Contents(14));
            // The outside grower put no vegetables on the ground.
            Assert.Equal(0, VegetablesOnTheGround());
            Assert.Empty(game.Exceptions);
        }

        private static List<string> Contents(int inventoryId)
        {
            // The group ids come in the inventory's own order. Callers sort them, or use Distinct,
            // where order is not fixed.
            return InventoriesHandler.Instance.GetInventoryById(inventoryId).GetInsideWorldObjects().Select(wo => wo.GetGroup().GetId()).ToList();
        }

        private static int VegetablesOnTheGround()
        {
            // Only vegetables with a game object count, so one in the backpack is left out, as the
            // outside-grower test relies on.
            return WorldObjectsHandler.Instance.GetAllWorldObjects().Values.Count(wo => wo.GetGroup().GetId() == "Vegetable0Growable" && wo.GetGameObject() != null);
        }

        // The butterflies flying within 10 m of that place (the planet's wild flock flies above the yard).
        private static int ButterfliesAbout(Vector3 place)
        {
            // FindObjectsSortMode.None skips sorting, since only a count is needed.
            return Object.FindObjectsByType<FlockChildInsect>(FindObjectsSortMode.None).Count(butterfly => Vector3.Distance(butterfly.transform.position, place) < 10);
        }

        // The player saves from the pause menu and goes back to the game; returns the save file's text.
        internal static string SaveFromPauseMenu(GameSession game, string saveName)
        {
            // Escape opens the pause window, from which Save writes the file. The click results
            // are not checked here.
            game.Tap("Escape");
            game.Devices.Click("UiWindowPause/Save");
            game.Devices.Click("UiWindowPause/BackToGame");
            // The file is read after BackToGame, by the path the session gives for that save name.
            return File.ReadAllText(game.SaveFilePath(saveName));
        }

        // A save file as JSONExport writes it: the units (heat only), the escape pod and these world objects, the
        // player's two inventories and these.
        internal static string Save(float heat, string[] worldObjects, params string[] inventories)
        {
            // Only the heat level varies. Other levels, tokens and unlocks are zero or empty.
            string units = "{\"unitOxygenLevel\":0.0,\"unitHeatLevel\":" + heat + ",\"unitPressureLevel\":0.0,\"unitPlantsLevel\":0.0,\"unitInsectsLevel\":0.0,\"unitAnimalsLevel\":0.0,\"terraTokens\":0,\"allTimeTerraTokens\":0,\"unlockedGroups\":\"\",\"openedInstanceSeed\":0,\"openedInstanceTimeLeft\":0}";
            // The escape pod is always the first world object, at 500,20,500, where the player
            // starts.
            string pod = "{\"id\":205212102,\"gId\":\"EscapePod\",\"liId\":0,\"liGrps\":\"\",\"pos\":\"500,20,500\",\"rot\":\"0,0.70710677,0,0.70710677\",\"wear\":0,\"pnls\":\"\",\"color\":\"0,0,0,0\",\"text\":null,\"grwth\":0}";
            // The settings fix the planet, the Standard mode and start location, and world seed 1.
            string settings = "{\"saveDisplayName\":\"\",\"planetId\":\"Prime\",\"modifierTerraformationPace\":1.0,\"modifierPowerConsumption\":1.0,\"modifierGaugeDrain\":1.0,\"modifierMeteoOccurence\":1.0,\"mode\":\"Standard\",\"dyingConsequencesLabel\":\"DropSomeItems\",\"startLocationLabel\":\"Standard\",\"worldSeed\":1,\"hasPlayedIntro\":false,\"gameStartLocation\":\"Standard\"}";
            // Sections are joined with "@" and items within a section with "|\n". Player
            // inventories 1 (size 12) and 2 (size 4) always come first, so tests use ids from 10
            // up for their own.
            return units + "@@" + string.Join("|\n", new[] { pod }.Concat(worldObjects)) + "@" + string.Join("|\n", new[] { Inv(1, 12), Inv(2, 4) }.Concat(inventories))
                + "@{\"craftedObjects\":0,\"totalSaveFileLoad\":0,\"totalSaveFileTime\":0}@@@" + settings + "@@@";
        }

        // World object number n (id 205000000 + n) of the group, at the position ("0,0,0" inside an inventory).
        internal static string Wo(int n, string group, string position, int inventory = 0, string linkedGroups = "", string secondaryInventories = "", int growth = 0)
        {
            // Wo(3, …) gives id 205000003, the id the grower test looks up directly. liId is the
            // inventory the object owns, and siIds lists secondary inventory ids as text.
            return "{\"id\":" + (205000000 + n) + ",\"gId\":\"" + group + "\",\"liId\":" + inventory + ",\"siIds\":\"" + secondaryInventories + "\",\"liGrps\":\"" + linkedGroups
                + "\",\"pos\":\"" + position + "\",\"rot\":\"0,0,0,1\",\"wear\":0,\"pnls\":\"\",\"color\":\"0,0,0,0\",\"text\":null,\"grwth\":" + growth + "}";
        }

        // An inventory holding world objects number n... (see Wo).
        internal static string Inv(int id, int size, params int[] worldObjects)
        {
            // Inv(10, 4, 3, 4, 5) gives
            // {"id":10,"woIds":"205000003,205000004,205000005","size":4}. With no objects the
            // woIds string is empty, as the destructor's save check expects.
            return "{\"id\":" + id + ",\"woIds\":\"" + string.Join(",", worldObjects.Select(n => 205000000 + n)) + "\",\"size\":" + size + "}";
        }
    }
}

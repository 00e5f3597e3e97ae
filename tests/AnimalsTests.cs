/*
 * Drives the animal enclosure through hand-written saves made from MachinesTests.Save, Wo and Inv
 * strings. It then checks the spawned AIAnimalStateController objects, the Animals world unit's
 * per-second value, inventories and the saved text. Each test starts a GameSession on its save,
 * waits for the host player to join, runs engine time in fixed steps, and acts only through taps
 * and window clicks. The private helpers patch the JSON by plain string replacement on Wo's
 * output. They therefore rely on its exact text, such as its closing brace and its zero colour and
 * rotation fields.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace SpaceCraft.Tests
{
    // Animals: an enclosure in a save file spawns an animal for each DNA sequence inside (species 0, the planet's
    // animal, the bigger for its size trait); the player opens it (its gate on its -x side) and takes sequences out or puts them in, fills a feeder
    // for the hungry animals, and pets an animal.
    public class AnimalsTests
    {
        [Fact]
        public void EnclosureSpawnsAnAnimalForEachDnaSequenceUntilTakenOut()
        {
            using GameSession game = GameSession.StartWithSaveFile("enclosure", MachinesTests.Save(0,
                new[] { MachinesTests.Wo(1, "AnimalEnclosure1", "506,20,500", 10), Sequence(2, 11, 80), Sequence(3, 12, 80), Species(4), Species(5), Trait(6, DataConfig.GeneticTraitType.Size, 3) },
                MachinesTests.Inv(10, 4, 2, 3), MachinesTests.Inv(11, 8, 4), MachinesTests.Inv(12, 8, 5, 6)));
            // RunUntilPlayerJoined gives up after 60 s of engine time and returns false, which
            // fails the test before any world assertion runs.
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            game.RunFor(3f);
            // Each scale is rounded to one decimal and the list is sorted, so spawn order does not
            // matter. The sequence whose inventory 12 also holds the size trait of value 3 is
            // expected at 1.6, and the one with only a species trait at 1.
            Assert.Equal(new[] { 1f, 1.6f }, Animals().Select(animal => Mathf.Round(animal.GetComponentInChildren<MeshRenderer>().transform.localScale.x * 10) / 10).OrderBy(scale => scale));
            WorldUnit animals = Managers.GetManager<WorldUnitsHandler>().GetUnit(DataConfig.WorldUnitType.Animals);
            // Two animals at 0.5 per second each, compared to three decimals.
            Assert.Equal(0.5f * 2, animals.GetCurrentValuePersSec(), 3);

            // Action opens the enclosure's container window. The click then moves its first
            // DNASequence into the backpack.
            game.Tap("Action");
            Assert.True(game.Devices.Click("Container/InventoryDisplayer(Clone)/Grid/DNASequence"));
            game.RunFor(1f);
            // With one sequence out, only one animal is left within 15 m, and the unit's rate
            // halves to 0.5.
            Assert.Single(Animals());
            Assert.Equal(0.5f, animals.GetCurrentValuePersSec(), 3);

            // Clicking the sequence in the backpack sends it back. Once Escape closes the window,
            // the second animal spawns again.
            Assert.True(game.Devices.Click("Backpack/InventoryDisplayer(Clone)/Grid/DNASequence"));
            game.Tap("Escape");
            game.RunFor(1f);
            Assert.Equal(2, Animals().Length);
            // The saved enclosure inventory 10 must list both ids in exactly this order, so a
            // change in where a returned item is inserted breaks this match.
            Assert.Contains("{\"id\":10,\"woIds\":\"205000003,205000002\"", MachinesTests.SaveFromPauseMenu(game, "enclosure"));
            Assert.Empty(game.Exceptions);
        }

        /// <summary>
        /// The near feeder (inventory 13, about 10 m from the enclosure) starts empty. The far one
        /// (inventory 14, 60 m away at z 570) holds one vegetable, and the backpack holds three
        /// through the Replace on inventory 1.
        /// </summary>
        [Fact]
        public void HungryAnimalsEatFromAFeederInRangeAndTheirMultiplierFollows()
        {
            using GameSession game = GameSession.StartWithSaveFile("feeding", WithPlayer(MachinesTests.Save(0,
                new[]
                {
                    MachinesTests.Wo(1, "AnimalEnclosure1", "506,20,510", 10), Sequence(2, 11, 30), Sequence(3, 12, 1), Species(4), Species(5),
                    MachinesTests.Wo(6, "AnimalFeeder1", "503,20,500", 13), MachinesTests.Wo(7, "AnimalFeeder1", "506,20,570", 14),
                    MachinesTests.Wo(8, "Vegetable0Growable", "0,0,0"), MachinesTests.Wo(9, "Vegetable0Growable", "0,0,0"), MachinesTests.Wo(10, "Vegetable0Growable", "0,0,0"),
                    MachinesTests.Wo(11, "Vegetable0Growable", "0,0,0")
                },
                MachinesTests.Inv(10, 4, 2, 3), MachinesTests.Inv(11, 8, 4), MachinesTests.Inv(12, 8, 5), MachinesTests.Inv(13, 4), MachinesTests.Inv(14, 4, 11))
                .Replace("{\"id\":1,\"woIds\":\"\"", "{\"id\":1,\"woIds\":\"205000008,205000009,205000010\"")));
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            // Twelve seconds let the animals' hunger act on the multiplier before it is read.
            game.RunFor(12f);
            WorldUnit animals = Managers.GetManager<WorldUnitsHandler>().GetUnit(DataConfig.WorldUnitType.Animals);
            // 0.75 is the base 0.5 times one and a half: of the two animals, one counts in full
            // and the other at half while no feeder in range has food.
            Assert.Equal(0.5f * (1 + 0.5f), animals.GetCurrentValuePersSec(), 3);

            // The player stands at 500,20,500 facing +x, so the near feeder at 503,20,500 is 3 m
            // ahead and Action opens it.
            game.Tap("Action");
            // Three clicks, 0.1 s apart, each move one vegetable from the backpack into the
            // feeder.
            for (int i = 0; i < 3; i++)
            {
                Assert.True(game.Devices.Click("Backpack/InventoryDisplayer(Clone)/Grid/Vegetable0Growable"));
                game.RunFor(0.1f);
            }
            game.Tap("Escape");
            game.RunFor(1f);
            // Once fed, both animals count in full: 0.5 × 2.
            Assert.Equal(0.5f * 2, animals.GetCurrentValuePersSec(), 3);
            // The fed animal's hunger ends between 29 and 30, and the near feeder ends empty, so
            // what was put in was eaten. The far feeder keeps its one vegetable because it is out
            // of range.
            Assert.InRange(WorldObjectsHandler.Instance.GetWorldObjectViaId(205000003).GetHunger(), 29f, 30f);
            Assert.Empty(InventoriesHandler.Instance.GetInventoryById(13).GetInsideWorldObjects());
            Assert.Single(InventoriesHandler.Instance.GetInventoryById(14).GetInsideWorldObjects());
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void PettingAnAnimalGivesACopyOfOneOfItsTraitsOnceIn30SecondsAndNothingOnceStarving()
        {
            using GameSession game = StartFacingAnAnimal(3, false);
            // The hover text offers Pet only while the player faces the animal through the turned
            // gate.
            Assert.Contains("HoverText: Pet", game.Devices.Screen());

            game.Tap("Action");
            game.RunFor(0.5f);
            // The helper gave the animal's single trait index 2 and colour 1,0,0,1, so the copy is
            // expected as ColorA and Color.red.
            WorldObject trait = Assert.Single(Traits(game));
            Assert.Equal(DataConfig.GeneticTraitType.ColorA, trait.GetGeneticTraitType());
            Assert.Equal(Color.red, trait.GetColor());
            Assert.Contains("Text: Genetic trait", game.Devices.Screen());
            // The pet at about 4.5 s comes inside the 30-second wait. The one 30 s later comes
            // from an animal saved at hunger 3. Neither may add a second trait.
            game.RunFor(4f);
            game.Tap("Action");
            game.RunFor(30f);
            game.Tap("Action");
            game.RunFor(0.5f);
            Assert.Single(Traits(game));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void PettingWithAFullBackpackDropsTheTraitBesideTheAnimal()
        {
            using GameSession game = StartFacingAnAnimal(80, true);
            game.Tap("Action");
            game.RunFor(0.5f);
            // Requiring a live GameObject leaves out the animal's own trait, which sits in
            // inventory 11. Only the dropped copy is in the world.
            WorldObject dropped = WorldObjectsHandler.Instance.GetAllWorldObjects().Values.Single(wo => wo.GetGroup().GetId() == "GeneticTrait" && wo.GetGameObject() != null);
            // The drop lands near the enclosure at x 503, not in front of the player at x 500.
            Assert.InRange(dropped.GetGameObject().transform.position.x, 502f, 504f);
            Assert.Empty(game.Exceptions);
        }

        // A game where the player faces an enclosure (its gate on the far side) whose animal holds a red colour trait, at that
        // hunger; the player's backpack holds an iron, and is full with it or not.
        private static GameSession StartFacingAnAnimal(int hunger, bool fullBackpack)
        {
            // The rotation Replace turns the enclosure half a turn about y, so its gate, normally
            // on its -x side, faces the player at x 500. A backpack size of 1 is filled by the
            // single iron, which forces the drop.
            GameSession game = GameSession.StartWithSaveFile("pet", WithPlayer(MachinesTests.Save(0,
                new[]
                {
                    MachinesTests.Wo(1, "AnimalEnclosure1", "503,20,500", 10).Replace("0,0,0,1", "0,1,0,0"), Sequence(2, 11, hunger),
                    MachinesTests.Wo(3, "GeneticTrait", "0,0,0").Replace("\"color\":\"0,0,0,0\"", "\"color\":\"1,0,0,1\"").Replace("}", ",\"trtInd\":2,\"trtVal\":0}"),
                    MachinesTests.Wo(4, "Iron", "0,0,0")
                },
                MachinesTests.Inv(10, 4, 2), MachinesTests.Inv(11, 8, 3)).Replace("{\"id\":1,\"woIds\":\"\",\"size\":12}", "{\"id\":1,\"woIds\":\"205000004\",\"size\":" + (fullBackpack ? 1 : 12) + "}")));
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            // Two seconds let the animal spawn before the caller taps.
            game.RunFor(2f);
            return game;
        }

        private static IEnumerable<WorldObject> Traits(GameSession game)
        {
            // Only GeneticTrait items are counted, so the iron in the backpack never shows up.
            return game.Player.GetPlayerBackpack().GetInventory().GetInsideWorldObjects().Where(wo => wo.GetGroup().GetId() == "GeneticTrait");
        }

        // The animals about the enclosure at 506,20,500 (the wild herd stands 30 m behind the pod).
        private static AIAnimalStateController[] Animals()
        {
            // The 15 m radius keeps the wild herd, 30 m away, out of the count.
            return Object.FindObjectsByType<AIAnimalStateController>(FindObjectsSortMode.None).Where(animal => Vector3.Distance(animal.transform.position, new Vector3(506, 20, 500)) < 15).ToArray();
        }

        // The save with the host player in it, its backpack inventory 1 and equipment 2.
        internal static string WithPlayer(string save)
        {
            // string.Replace fills every "}@@{" with the player record between the separators. The
            // rotation is a quarter turn about y, so the player faces +x.
            return save.Replace("}@@{", "}@{\"id\":0,\"name\":\"Convict-1\",\"inventoryId\":1,\"equipmentId\":2,\"playerPosition\":\"500,20,500\","
                + "\"playerRotation\":\"0,0.7071068,0,0.7071067\",\"playerGaugeOxygen\":100,\"playerGaugeThirst\":100,\"playerGaugeHealth\":100,\"host\":true}@{");
        }

        // DNA sequence number n (see MachinesTests.Wo), its traits in the inventory, its hunger.
        private static string Sequence(int n, int inventory, int hunger)
        {
            // Replace changes every "}", so the hunger field lands correctly only while Wo's text
            // has exactly one closing brace.
            return MachinesTests.Wo(n, "DNASequence", "0,0,0", inventory).Replace("}", ",\"hunger\":" + hunger + "}");
        }

        // A species trait of value 0 (the planet's animal), number n.
        private static string Species(int n)
        {
            return Trait(n, DataConfig.GeneticTraitType.Species, 0);
        }

        // A trait of that type and value, number n.
        internal static string Trait(int n, DataConfig.GeneticTraitType type, int value)
        {
            // The enum is cast to int, so the save holds the trait type's number, not its name.
            return MachinesTests.Wo(n, "GeneticTrait", "0,0,0").Replace("}", ",\"trtInd\":" + (int)type + ",\"trtVal\":" + value + "}");
        }
    }
}

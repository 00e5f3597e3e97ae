/*
 * Tests portal instances and weather on freshly started games. The key helper is
 * OpenInstanceAndWalkInside. It fills the backpack, spawns a portal generator in front of the
 * player, scans and opens an instance through its window, and walks through the portal into the
 * wreck. It returns the generator, the opened instance data and its starting time. The instance
 * tests check the generation, the time countdown across a save and restart, closing, loot and seed
 * determinism. The weather tests use OftenWeather to rewrite the meteo frequency and then queue or
 * allow events. Crash drops single asteroids at set offsets from the player to measure damage.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace SpaceCraft.Tests
{
    // Procedural instances and their portals; weather events and meteor showers.
    public class InstancesAndWeatherTests
    {
        // The wreck's entrance is open once the wreck is generated.
        [Fact]
        public void PortalGeneratorOpensAnInstanceThePlayerVisitsAndItsTimeRunsOut()
        {
            using GameSession game = GameSession.Start("j29");
            Transform player = game.Player.transform;
            (GameObject _, WorldInstanceData opened, int timeLeft) = OpenInstanceAndWalkInside(game);
            // Instances lie high above the planet, and IsInsideAnInstance confirms the walk ended
            // inside one.
            Assert.True(ProceduralInstancesHandler.Instance.IsInsideAnInstance(player.position), "player at " + player.position);
            game.RunFor(3f);
            // After three seconds, the Tessera generators have placed nine tiles in total.
            Assert.Equal(9, Object.FindObjectsByType<Tessera.TesseraGenerator>(FindObjectsSortMode.None).Sum(t => t.transform.childCount));
            // The entrance is the door nearest the player.
            Transform entrance = Object.FindObjectsByType<OpenDoorBasedOnGeneration>(FindObjectsSortMode.None).Select(d => d.transform).OrderBy(t => Vector3.Distance(t.position, player.position)).First();
            Assert.False(entrance.Find("Blocker").gameObject.activeSelf);
            // Its two door halves stand 6 m apart, compared to one decimal.
            Assert.Equal(6f, Vector3.Distance(entrance.Find("DoorLeft").position, entrance.Find("DoorRight").position), 1);
            game.Devices.Move(0, -1);
            // Walking back out through the portal puts the player under y 100, on the planet.
            Assert.True(game.RunUntil(() => player.position.y < 100, 20f), "player at " + player.position);
            game.Devices.Move(0, 0);
            game.Tap("Escape");
            Assert.True(game.Devices.Click("UiWindowPause/Save"));
            // Between opening and saving, 10 to 40 of the instance's time has run out.
            Assert.InRange(opened.GetTimeLeft(), timeLeft - 40, timeLeft - 10);
            // The saved file stores the opened instance's seed and time left side by side.
            Assert.Contains("\"openedInstanceSeed\":" + opened.GetSeed() + ",\"openedInstanceTimeLeft\":" + opened.GetTimeLeft(), File.ReadAllText(game.SaveFilePath("j29")));
            Assert.Empty(game.Exceptions);

            using GameSession second = game.Restart("j29");
            second.RunFor(2f);
            WorldInstanceData loaded = Managers.GetManager<WorldInstanceHandler>().GetOpenedWorldInstanceData();
            Assert.Equal(opened.GetSeed(), loaded.GetSeed());
            // The restarted game reloads the same instance with 1 to 6 less time.
            Assert.InRange(loaded.GetTimeLeft(), opened.GetTimeLeft() - 6, opened.GetTimeLeft() - 1);
            // Moving left, then forward, brings the player to the generator, and Action opens its
            // window.
            second.Devices.Move(-1, 0);
            second.RunFor(0.7f);
            second.Devices.Move(0, 1);
            second.RunFor(0.4f);
            second.Devices.Move(0, 0);
            second.Tap("Action");
            Assert.True(second.Devices.Click("Close"), second.Devices.Screen());
            second.RunFor(1f);
            Assert.Null(Managers.GetManager<WorldInstanceHandler>().GetOpenedWorldInstanceData());
            // Closing the instance unloads its scene, leaving two loaded scenes.
            Assert.Equal(2, UnityEngine.SceneManagement.SceneManager.sceneCount);
            // The wreck's socket went with the instance, which closes its watchers' windows.
            Assert.DoesNotContain("window", second.Devices.Screen());
            second.Tap("Escape");
            Assert.True(second.Devices.Click("UiWindowPause/Save"));
            // The generator itself stays in the save after its instance is closed.
            Assert.Contains("\"gId\":\"PortalGenerator1\"", File.ReadAllText(second.SaveFilePath("j29")));
            Assert.Empty(second.Exceptions);
        }

        [Fact]
        public void EnteringTheWreckPutsTwoLootContainersThePlayerOpensToTakeTheirLoot()
        {
            using GameSession game = GameSession.Start("loot");
            OpenInstanceAndWalkInside(game);
            game.RunFor(3f);
            // Entering the wreck creates exactly two WreckContainer world objects.
            WorldObject[] containers = WorldObjectsHandler.Instance.GetAllWorldObjects().Values.Where(wo => wo.GetGroup().GetId() == "WreckContainer").ToArray();
            Assert.Equal(2, containers.Length);
            // The player is placed 2 m on the container's -x side and faces +x, so Action targets
            // it.
            game.Player.SetPlayerPlacement(containers[0].GetPosition() - Vector3.right * 2, Quaternion.LookRotation(Vector3.right), true);
            game.RunFor(0.5f);
            game.Tap("Action");
            Assert.Contains("window UiWindowContainer", game.Devices.Screen());
            // At least one Iron is among the loot, and clicking it takes it.
            Assert.True(game.Devices.Click("Container/InventoryDisplayer(Clone)/Grid/Iron"), game.Devices.Screen());
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void ClosingTheInstanceKillsThePlayerInsideWhoRespawnsOnThePlanet()
        {
            using GameSession game = GameSession.Start("closing");
            (GameObject generator, WorldInstanceData opened, int _) = OpenInstanceAndWalkInside(game);
            Assert.True(ProceduralInstancesHandler.Instance.IsInsideAnInstance(game.Player.transform.position));

            // Destroying the generator's world object closes its instance while the player is
            // inside.
            WorldObjectsHandler.Instance.DestroyWorldObject(generator.GetComponent<WorldObjectAssociated>().GetWorldObject(), true);
            game.RunFor(5f);
            Assert.Null(Managers.GetManager<WorldInstanceHandler>().GetOpenedWorldInstanceData());
            // The player inside is killed and respawns on the planet, under y 100.
            Assert.True(game.Player.transform.position.y < 100, "player at " + game.Player.transform.position);
            // No generated instances remain for the closed seed.
            Assert.False(ProceduralInstancesHandler.Instance.GetHasInstances(opened.GetSeed()));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void InstanceChoiceFollowsItsSeed()
        {
            using GameSession game = GameSession.Start("seed");
            WorldInstanceHandler instances = Managers.GetManager<WorldInstanceHandler>();
            // Joins scene name, loot rarity, difficulty and recipe ids into one string, so any
            // difference between two seeds shows.
            string Choice(int seed)
            {
                WorldInstanceData data = instances.GetWorldInstanceDataViaSeed(seed, 900);
                return data.GetSceneName() + data.GetLootRarirityLevel() + data.GetDifficultyLevel() + string.Join(",", data.GetRecipe().GetIngredientsGroupInRecipe().Select(g => g.id));
            }
            // The same seed gives the same choice.
            Assert.Equal(Choice(123456), Choice(123456));
            // Twenty spread seeds must give more than five distinct choices.
            Assert.True(Enumerable.Range(1, 20).Select(i => Choice(i * 100000007)).Distinct().Count() > 5);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void MeteorShowerFallsNearThePlayerOutsideHurtsAndLeavesResourcesThatDespawn()
        {
            using GameSession game = OftenWeather("j30");
            MeteoHandler meteo = Managers.GetManager<MeteoHandler>();
            // With the chance at zero, only the queued shower can start.
            meteo.eventChanceOnOneHundred = 0;
            game.RunFor(3);
            // Two seconds of walking take the player out of the pod, where asteroids can hurt.
            game.Devices.Move(0, 1);
            game.RunFor(2);
            game.Devices.Move(0, 0);
            Vector3 outside = game.Player.transform.position;
            meteo.QueueMeteoEvent(game.Boot.Assets.Planet.meteoEvents.Single(e => e.asteroidEventData != null));

            AudioSource sound = meteo.meteoSound.meteoAudioSource;
            // The wait of up to 70 s covers the first minute before any weather try.
            Assert.True(game.RunUntil(() => sound.isPlaying, 70f), "no weather event");
            Assert.Equal("MeteorShower", sound.clip.name);
            // The shower ends with six Iron or Cobalt items within 25 m of the spot and no
            // asteroid left.
            Assert.True(game.RunUntil(() => Resources(outside) == 6 && Object.FindObjectsByType<Asteroid>(FindObjectsSortMode.None).Length == 0, 30f), "resources: " + Resources(outside));
            // Health ends between 30 and 40.
            Assert.InRange(game.Player.GetPlayerGaugesHandler().GetPlayerHealthValue(), 30f, 40f);
            Assert.Contains(Managers.GetManager<AsteroidsImpactHandler>().GetComponentsInChildren<Transform>(), t => t.name.StartsWith("AsteroidCrater"));
            // A minute later the shower's sound has stopped, and 200 s more let its resources
            // despawn.
            game.RunFor(60f);
            Assert.False(sound.isPlaying);
            game.RunFor(200f);
            Assert.Equal(0, Resources(outside));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void WeatherEventsStartByChanceAndOnlyBetweenTheirStages()
        {
            using GameSession game = OftenWeather("chance");
            MeteoHandler meteo = Managers.GetManager<MeteoHandler>();
            meteo.eventChanceOnOneHundred = 0;
            // With the chance at zero, 70 s pass without any event. At 100, an event starts within
            // two seconds.
            game.RunFor(70f);
            Assert.False(meteo.meteoSound.meteoAudioSource.isPlaying);
            meteo.eventChanceOnOneHundred = 100;
            game.RunFor(2f);
            Assert.True(meteo.meteoSound.meteoAudioSource.isPlaying);
            Assert.Contains(meteo.meteoSound.meteoAudioSource.clip.name, new[] { "Sandstorm", "MeteorShower" });
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void AsteroidImpactHurtsByDistanceAndNotInsideTheLivablePod()
        {
            using GameSession game = GameSession.Start("impact");
            game.RunFor(3);
            // Two metres aside while still in the pod, the impact does no damage.
            Assert.Equal(0f, Crash(game, new Vector3(2, 0, 0)), 0);
            game.Devices.Move(0, 1);
            game.RunFor(2);
            game.Devices.Move(0, 0);
            // Outside, damage depends on distance: nothing at 25 m, 30 at 10 m and 65 at 3 m.
            Assert.Equal(0f, Crash(game, new Vector3(0, 0, 25)), 0);
            Assert.Equal(30f, Crash(game, new Vector3(0, 0, 10)), 0);
            Assert.Equal(65f, Crash(game, new Vector3(0, 0, 3)), 0);
            Assert.Empty(game.Exceptions);
        }

        // The player opens an instance at a portal generator in front of them (the backpack holds what it takes), walks
        // into the portal, comes out in the instance and walks on into the wreck; the portal's instance and its time.
        private static (GameObject, WorldInstanceData, int) OpenInstanceAndWalkInside(GameSession game)
        {
            Transform player = game.Player.transform;
            Inventory backpack = game.Player.GetPlayerBackpack().GetInventory();
            // Thirteen slots hold exactly the thirteen items added below, enough for any recipe
            // the instance asks.
            backpack.SetSize(13);
            foreach (string id in new[] { "Iron", "Iron", "Iron", "Iron", "Cobalt", "Cobalt", "Cobalt", "Cobalt", "Silicon", "Silicon", "Silicon", "Silicon", "Silicon" })
            {
                InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId(id), backpack);
            }
            GameObject generator = null;
            // The generator is placed 3 m ahead and faces the player's direction. The callback
            // keeps its GameObject.
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("PortalGenerator1"), player.position + player.forward * 3, Quaternion.LookRotation(player.forward), result: go => generator = go);
            game.RunFor(1f);

            game.Tap("Action");
            Assert.Equal(DataConfig.UiType.PortalGenerator, Managers.GetManager<WindowsHandler>().GetOpenedUi());
            Assert.True(game.Devices.Click("Scan"));
            game.RunFor(3f);
            // Scanning lists three instances to choose from.
            Assert.Equal(3, Object.FindObjectsByType<UiWorldInstanceSelector>(FindObjectsSortMode.None).Length);
            Assert.True(game.Devices.Click("Open"), game.Devices.Screen());
            game.RunFor(2f);
            WorldInstanceData opened = Managers.GetManager<WorldInstanceHandler>().GetOpenedWorldInstanceData();
            Assert.NotNull(opened);
            int timeLeft = opened.GetTimeLeft();
            // Opening consumes the recipe's ingredients from the backpack.
            Assert.Equal(13 - opened.GetRecipe().GetIngredientsGroupInRecipe().Count, backpack.GetInsideWorldObjects().Count);
            Assert.True(generator.transform.Find("Portal").gameObject.activeSelf);

            // A sidestep of 0.7 s and then walking forward lead through the portal. Rising above y
            // 1400 marks arrival in the instance, and three more seconds walk into the wreck.
            game.Devices.Move(1, 0);
            game.RunFor(0.7f);
            game.Devices.Move(0, 1);
            Assert.True(game.RunUntil(() => player.position.y > 1400, 10f), "player at " + player.position);
            game.Devices.Move(0, 1);
            game.RunFor(3f);
            game.Devices.Move(0, 0);
            return (generator, opened, timeLeft);
        }

        // A game whose settings launch a weather try every second (once the first minute has passed).
        private static GameSession OftenWeather(string saveName)
        {
            using GameSession first = GameSession.Start(saveName);
            string path = first.SaveFilePath(saveName);
            // Replace only matches the exact text "1.0", and the save is rewritten before the
            // restart reads it.
            File.WriteAllText(path, File.ReadAllText(path).Replace("\"modifierMeteoOccurence\":1.0", "\"modifierMeteoOccurence\":600.0"));
            return first.Restart(saveName);
        }

        private static int Resources(Vector3 around)
        {
            // Counts Iron and Cobalt world objects within 25 m of the given point.
            return WorldObjectsHandler.Instance.GetAllWorldObjects().Values.Count(wo => wo.GetGroup().GetId() is "Iron" or "Cobalt" && Vector3.Distance(wo.GetPosition(), around) < 25);
        }

        // An asteroid of the shower falling straight down beside the player; the health it took.
        private static float Crash(GameSession game, Vector3 offset)
        {
            AsteroidEventData shower = game.Boot.Assets.Planet.meteoEvents.Single(e => e.asteroidEventData != null).asteroidEventData;
            float health = game.Player.GetPlayerGaugesHandler().GetPlayerHealthValue();
            // The asteroid starts 8 m above the offset point, pointing down.
            GameObject asteroid = Object.Instantiate(shower.asteroidGameObject, game.Player.transform.position + offset + Vector3.up * 8, Quaternion.LookRotation(Vector3.down));
            // A fixed Random seed gives every crash the same variables, so the damage is
            // repeatable.
            asteroid.GetComponent<Asteroid>().DefineVariables(new Unity.Mathematics.Random(7), false);
            asteroid.GetComponent<Asteroid>().SetLinkedAsteroidEvent(shower);
            // Two seconds let it fall and hit before health is read again.
            game.RunFor(2f);
            return health - game.Player.GetPlayerGaugesHandler().GetPlayerHealthValue();
        }
    }
}

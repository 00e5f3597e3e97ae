using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace SpaceCraft.Tests
{
    // J29, J30: procedural instances and their portals; weather events and meteor showers.
    public class InstancesAndWeatherTests
    {
        [Fact]
        public void MeteorShowerFallsNearThePlayerOutsideHurtsAndLeavesResourcesThatDespawn()
        {
            using GameSession game = OftenWeather("j30");
            MeteoHandler meteo = Managers.GetManager<MeteoHandler>();
            meteo.eventChanceOnOneHundred = 0;
            game.RunFor(3);
            game.Devices.Move(0, 1);
            game.RunFor(2);
            game.Devices.Move(0, 0);
            Vector3 outside = game.Player.transform.position;
            meteo.QueueMeteoEvent(game.Boot.Assets.Planet.meteoEvents.Single(e => e.asteroidEventData != null));

            AudioSource sound = meteo.meteoSound.meteoAudioSource;
            Assert.True(game.RunUntil(() => sound.isPlaying, 70f), "no weather event");
            Assert.Equal("MeteorShower", sound.clip.name);
            Assert.True(game.RunUntil(() => Resources(outside) == 6 && Object.FindObjectsByType<Asteroid>(FindObjectsSortMode.None).Length == 0, 30f), "resources: " + Resources(outside));
            Assert.InRange(game.Player.GetPlayerGaugesHandler().GetPlayerHealthValue(), 30f, 40f);
            Assert.Contains(Managers.GetManager<AsteroidsImpactHandler>().GetComponentsInChildren<Transform>(), t => t.name.StartsWith("AsteroidCrater"));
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
            Assert.Equal(0f, Crash(game, new Vector3(2, 0, 0)), 0);
            game.Devices.Move(0, 1);
            game.RunFor(2);
            game.Devices.Move(0, 0);
            Assert.Equal(0f, Crash(game, new Vector3(0, 0, 25)), 0);
            Assert.Equal(30f, Crash(game, new Vector3(0, 0, 10)), 0);
            Assert.Equal(65f, Crash(game, new Vector3(0, 0, 3)), 0);
            Assert.Empty(game.Exceptions);
        }

        // A game whose settings launch a weather try every second (once the first minute has passed).
        private static GameSession OftenWeather(string saveName)
        {
            using GameSession first = GameSession.Start(saveName);
            string path = first.SaveFilePath(saveName);
            File.WriteAllText(path, File.ReadAllText(path).Replace("\"modifierMeteoOccurence\":1.0", "\"modifierMeteoOccurence\":600.0"));
            return first.Restart(saveName);
        }

        private static int Resources(Vector3 around)
        {
            return WorldObjectsHandler.Instance.GetAllWorldObjects().Values.Count(wo => wo.GetGroup().GetId() is "Iron" or "Cobalt" && Vector3.Distance(wo.GetPosition(), around) < 25);
        }

        // An asteroid of the shower falling straight down beside the player; the health it took.
        private static float Crash(GameSession game, Vector3 offset)
        {
            AsteroidEventData shower = game.Boot.Assets.Planet.meteoEvents.Single(e => e.asteroidEventData != null).asteroidEventData;
            float health = game.Player.GetPlayerGaugesHandler().GetPlayerHealthValue();
            GameObject asteroid = Object.Instantiate(shower.asteroidGameObject, game.Player.transform.position + offset + Vector3.up * 8, Quaternion.LookRotation(Vector3.down));
            asteroid.GetComponent<Asteroid>().DefineVariables(new Unity.Mathematics.Random(7), false);
            asteroid.GetComponent<Asteroid>().SetLinkedAsteroidEvent(shower);
            game.RunFor(2f);
            return health - game.Player.GetPlayerGaugesHandler().GetPlayerHealthValue();
        }
    }
}

using System.IO;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The report's weather line: what the player hears and sees of a weather event (its sound, fading in and out, and
    // the rain around the player), the asteroids falling and what their impacts left (craters, debris).
    public static class WeatherReport
    {
        public static void Write(TextWriter output)
        {
            MeteoHandler meteo = Managers.GetManager<MeteoHandler>();
            AsteroidsImpactHandler impacts = Managers.GetManager<AsteroidsImpactHandler>();
            if (meteo == null || impacts == null)
            {
                return;
            }
            AudioSource sound = meteo.meteoSound.meteoAudioSource;
            string weather = sound.isPlaying ? $"{sound.clip.name} (sound volume {sound.volume:0.##})" : "clear";
            PlayerMainController player = GameBoot.LocalPlayer();
            ParticleSystem rain = player != null ? player.GetPlayerParticles().rainParticles : null;
            float rainRate = rain != null && rain.gameObject.activeSelf ? rain.emission.rateOverTime.constant : 0;
            int asteroids = Object.FindObjectsByType<Asteroid>(FindObjectsSortMode.None).Length;
            int craters = 0;
            int debris = 0;
            foreach (Transform impact in impacts.transform)
            {
                foreach (Transform left in impact)
                {
                    craters += left.name.StartsWith("AsteroidCrater") ? 1 : 0;
                    debris += left.name.StartsWith("AsteroidDebris") ? 1 : 0;
                }
            }
            output.WriteLine($"[Host] weather: {weather}, rain {rainRate:0} drops/s, asteroids falling {asteroids}, craters {craters}, debris {debris}");
        }
    }
}

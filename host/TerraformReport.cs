/*
 * Writes the units line, then the stage line only when a stages manager with a current stage
 * exists, then the energy line, then the planet visuals through PlanetVisualsReport. The music
 * line follows only when the music source holds a clip.
 */
using System.IO;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The report's lines on terraformation: each world unit's value and gain per second, the stage reached and the next,
    // the machines that run on energy (their lights and looping sounds), and the music track the planet plays.
    public static class TerraformReport
    {
        public static void Write(TextWriter output, WorldUnitsHandler units)
        {
            string line = "";
            foreach (WorldUnit unit in units.GetAllWorldUnits())
            {
                // The ", " separator is added only once line already holds text, so the first
                // entry has none, e.g. "Oxygen 12.5 (0.034/s), Heat 3 (0/s)"; "0.##" drops
                // trailing zeros, so 3.000 prints as "3".
                line += (line.Length > 0 ? ", " : "") + $"{unit.GetUnitType()} {unit.GetValue():0.##} ({unit.GetCurrentValuePersSec():0.###}/s)";
            }
            output.WriteLine($"[Host] units: {line}");
            TerraformStagesHandler stages = Managers.GetManager<TerraformStagesHandler>();
            if (stages != null && stages.GetCurrentGlobalStage() != null)
            {
                TerraformStage next = stages.GetNextGlobalStage();
                // When no next stage exists, the current stage is reported as "the last".
                output.WriteLine($"[Host] stage: {stages.GetCurrentGlobalStage().GetTerraId()}, {(next != null ? $"next {next.GetTerraId()} at {stages.GetNextGlobalStageCompletion():0.##}%" : "the last")}");
            }
            RequireEnergyHandler energy = Managers.GetManager<RequireEnergyHandler>();
            // The same variable is reused: it starts with the global energy state and each machine
            // appends "; name …" to it.
            line = energy.HasEnoughEnergy() ? "enough" : "lacking";
            foreach (RequireEnergy machine in Object.FindObjectsByType<RequireEnergy>(FindObjectsSortMode.None))
            {
                Light light = machine.GetComponentInChildren<Light>();
                AudioSource sound = machine.GetComponentInChildren<AudioSource>();
                // "(Clone)" is stripped so instantiated machines print under their prefab's name.
                // The light part appears only when a child Light exists, and the sound part only
                // when a child AudioSource loops.
                line += $"; {machine.name.Replace("(Clone)", "")}" + (light != null ? $" light {(light.enabled ? "on" : "off")}" : "")
                    + (sound != null && sound.loop ? $" sound {(sound.mute ? "muted" : "on")}" : "");
            }
            output.WriteLine($"[Host] energy: {line}");
            PlanetVisualsReport.Write(output);
            AudioSource music = Managers.GetManager<MusicsHandler>().GetComponent<AudioSource>();
            if (music.clip != null)
            {
                // For example, "music: Track, playing at 42.3 s of 180 s".
                output.WriteLine($"[Host] music: {music.clip.name}, {(music.isPlaying ? "playing" : "stopped")} at {music.time:0.#} s of {music.clip.length:0} s");
            }
        }
    }
}

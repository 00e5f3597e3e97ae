/*
 * Boots the game from the command line and drives it for a set span of game time. The flags are
 * parsed first, then the menu scene is started in the persistent data folder. With a save named,
 * the save is loaded and, if an input file was given, the host waits for the player to join. The
 * input script is played next, and whatever remains of --seconds runs before the report, quit and
 * shutdown. Time spent loading and playing input is taken from that budget. A handler on
 * Engine.LogMessage counts logged exceptions, and that count decides the exit code.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

namespace SpaceCraft.Host
{
    // dotnet run --project host -- [--save NAME] [--seconds N] [--data DIR] [--input FILE]
    // Starts the game as Unity would: the main menu, then (with --save) the chosen save, the player's steps of the input
    // file once the player is in the world (or the menu is up), the rest of N seconds of game time, quit.
    public static class Program
    {
        public static int Main(string[] args)
        {
            string saveName = null;
            float seconds = 60f;
            string dataPath = Engine.PersistentDataPath;
            string inputPath = null;
            for (int i = 0; i < args.Length; i++)
            {
                // Each flag takes the next argument as its value, and i++ skips past it. A flag
                // given last gets null, so --seconds falls back to 60, --data keeps the default
                // folder, and --save or --input stays unset.
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--save":
                        saveName = value;
                        i++;
                        break;
                    case "--seconds":
                        seconds = float.Parse(value ?? "60", CultureInfo.InvariantCulture);
                        i++;
                        break;
                    case "--data":
                        dataPath = Path.GetFullPath(value ?? dataPath);
                        i++;
                        break;
                    case "--input":
                        inputPath = value;
                        i++;
                        break;
                    // An unknown argument, including a stray value, ends the run with exit code 2
                    // before the engine is touched.
                    default:
                        Console.Error.WriteLine("usage: host [--save NAME] [--seconds N] [--data DIR] [--input FILE]");
                        return 2;
                }
            }

            int exceptions = 0;
            // This is subscribed before GameBoot.Start so that exceptions logged during boot and
            // menu setup are counted too.
            Engine.LogMessage += (type, message) =>
            {
                if (type == LogType.Exception)
                {
                    exceptions++;
                }
            };

            Console.WriteLine($"[Host] persistent data: {dataPath}");
            GameBoot boot = GameBoot.Start(dataPath);
            Engine.Step();
            float elapsed = 0f;
            if (saveName != null)
            {
                float before = Time.unscaledTime;
                boot.ChooseSave(saveName);
                // Input is played only once the player is in the world. If the join does not
                // happen within 60 s, the script is dropped and the run continues without it.
                if (inputPath != null && !boot.RunUntilPlayerJoined(60f))
                {
                    Console.WriteLine("[Input] the player did not join the world: no input played");
                    inputPath = null;
                }
                // Choosing the save and joining count against the --seconds budget.
                elapsed = Time.unscaledTime - before;
            }
            if (inputPath != null)
            {
                // The script's own duration is added to the time already spent.
                elapsed += InputScript.Run(File.ReadAllLines(inputPath), new PlayerDevices(boot.Assets.Controls), Console.Out);
            }
            // Only the remaining time is run. For example, --seconds 60 with 12 s to join and a
            // script taking 8 s gives RunFor(40).
            Engine.RunFor(seconds - elapsed);
            GameReport.Write(Console.Out, saveName);
            Application.Quit();
            Engine.Shutdown();
            Console.WriteLine($"[Host] ran {Time.time:0.##} s of game time, {exceptions} exception(s) logged");
            // Returns 1 if any exception was logged and 0 otherwise, while 2 is left for bad
            // arguments.
            return exceptions == 0 ? 0 : 1;
        }
    }
}

using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

namespace SpaceCraft.Host
{
    // dotnet run --project host -- [--save NAME] [--seconds N] [--data DIR]
    // Starts the game as Unity would: the main menu, then (with --save) the chosen save, N seconds of game time, quit.
    public static class Program
    {
        public static int Main(string[] args)
        {
            string saveName = null;
            float seconds = 60f;
            string dataPath = Engine.PersistentDataPath;
            for (int i = 0; i < args.Length; i++)
            {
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
                    default:
                        Console.Error.WriteLine("usage: host [--save NAME] [--seconds N] [--data DIR]");
                        return 2;
                }
            }

            int exceptions = 0;
            Engine.LogMessage += (type, message) =>
            {
                if (type == LogType.Exception)
                {
                    exceptions++;
                }
            };

            Console.WriteLine($"[Host] persistent data: {dataPath}");
            GameBoot boot = GameBoot.Start(dataPath);
            if (saveName != null)
            {
                Engine.Step();
                boot.ChooseSave(saveName);
            }
            Engine.RunFor(seconds);
            GameReport.Write(Console.Out, saveName);
            Application.Quit();
            Engine.Shutdown();
            Console.WriteLine($"[Host] ran {Time.time:0.##} s of game time, {exceptions} exception(s) logged");
            return exceptions == 0 ? 0 : 1;
        }
    }
}

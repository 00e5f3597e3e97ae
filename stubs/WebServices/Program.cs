// Stand-in for the game's web services (no Unity counterpart): starts WebServicesServer until Enter or the end of input.
using System;
using System.IO;

namespace SpaceCraft.WebServices
{
    // dotnet run --project stubs/WebServices -- [--port N] [--data DIR]
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = WebServicesServer.DefaultPort;
            string dataPath = Path.Combine(Path.GetTempPath(), "SpaceCraftWebServices");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port":
                        port = int.Parse(args[i + 1]);
                        break;
                    case "--data":
                        dataPath = Path.GetFullPath(args[i + 1]);
                        break;
                    default:
                        Console.Error.WriteLine("usage: WebServices [--port N] [--data DIR]");
                        return 2;
                }
            }
            using WebServicesServer server = WebServicesServer.Start(port, dataPath);
            Console.WriteLine($"[WebServices] listening on http://127.0.0.1:{port}/ (subscribe, feedback), data in {dataPath}");
            while (Console.ReadLine() != null)
            {
            }
            return 0;
        }
    }
}

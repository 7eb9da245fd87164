// Starts the stand-in for the app's server: dotnet run --project stubs/PolarServer [--url U] [--data F]
using System;
using System.IO;
using System.Threading;

namespace PolarServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            var lFolder = AppContext.BaseDirectory;
            string lUrl = "http://127.0.0.1:5080", lData = Path.Combine(lFolder, "data.json");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--url": lUrl = args[i + 1]; break;
                    case "--data": lData = args[i + 1]; break;
                }
            }
            new Server(lUrl, lData, Path.Combine(lFolder, "server-key.pem")).Start();
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

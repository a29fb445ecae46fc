// A plain stand-in for the plug-in's backend service. The real service plans with a language
// model and is not rebuilt here; this program only serves StandInServer on 127.0.0.1.
using System;
using System.Threading;

namespace Backend
{
    internal static class Program
    {
        // dotnet run --project stubs/Backend -- 5057
        private static int Main(string[] args)
        {
            int port = 5057;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: Backend <port>");
                return 2;
            }

            var server = new StandInServer { Log = Console.Out };
            server.Start(port);
            Console.WriteLine("Backend stand-in listening on " + server.BaseUrl + " (Ctrl+C to stop)");

            using var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
            done.Wait();
            server.Stop();
            return 0;
        }
    }
}

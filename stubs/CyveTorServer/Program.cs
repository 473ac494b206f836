// Stand-in for the CyveTor server: starts the server on 127.0.0.1 and runs until Enter is pressed or input ends.
// Usage: CyveTorServer [--port N] [--data folder] [--token T]
using System;
using System.Threading;

namespace CyveTor.StandIn.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = 0;
            string dataFolder = null, token = null;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--data": dataFolder = args[i + 1]; break;
                    case "--token": token = args[i + 1]; break;
                    default: throw new ArgumentException("Unknown option " + args[i]);
                }
            }

            using (var server = new StandInServer(port, dataFolder, token))
            {
                server.Log += Console.WriteLine;
                server.Start();
                Console.WriteLine("Listening on " + server.Url);
                if (Console.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}

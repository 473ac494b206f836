// Stand-in for Android: starts the app with a data folder and the server URL it is set to use, then reads one
// command a line from standard input and prints what comes back. Usage: AndroidHost <dataFolder> [serverUrl]
using System;

namespace CyveTor.StandIn.Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var host = new AppHost(args[0], args.Length > 1 ? args[1] : null);
            host.Start();
            Console.WriteLine("started");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    Console.WriteLine(host.Execute(line));
                }
                catch (Exception exception)
                {
                    Console.WriteLine("error: " + exception);
                }

                if (line.Trim() == "stop")
                    return;
            }

            host.Stop();
        }
    }
}

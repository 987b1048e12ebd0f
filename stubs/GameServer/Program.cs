// Stand-in for the game's servers: starts the HTTP API and the relay on 127.0.0.1 until killed.
using System;
using System.Threading;

namespace GameServer
{
    class Program
    {
        // mono GameServer.exe [httpPort] [relayPort]
        static void Main(string[] args)
        {
            int httpPort = args.Length > 0 ? int.Parse(args[0]) : 5080;
            int relayPort = args.Length > 1 ? int.Parse(args[1]) : 5055;
            new Server().Start(httpPort, relayPort);
            Console.WriteLine("GameServer: HTTP API on 127.0.0.1:" + httpPort + ", relay on 127.0.0.1:" + relayPort + " (Ctrl-C to stop)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

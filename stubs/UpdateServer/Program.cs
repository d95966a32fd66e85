// Stand-in for the suite's update server (not in this repository). Usage:
//   UpdateServer.exe <served folder> [listening address, 127.0.0.1 by default]
// It listens on port 54357; a line "do_update <POS id>" typed on its console tells that POS to update.
using System;
using System.Net;
using System.Threading;
using ConnectivityAPI.P2P;

namespace UpdateServer
{
    internal class Program
    {
        internal const int PORT = 54357;

        private static void Main(string[] args)
        {
            var address = args.Length > 1 ? IPAddress.Parse(args[1]) : IPAddress.Loopback;
            var server = Start(args[0], address);
            Console.WriteLine("Serving " + args[0] + " on " + address + ":" + PORT);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var parts = line.Trim().Split(' ');
                if (parts.Length == 2 && parts[0] == "do_update")
                    server.SendCommand("do_update", parts[1], null, false);
            }
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Starts the relay and connects the peer "server" to it.
        /// </summary>
        internal static P2PClient Start(string root, IPAddress address)
        {
            new Relay(address, PORT).Start();
            var server = new P2PClient(new P2PConfiguration(new IPEndPoint(address, PORT), "server", default(TimeSpan), new ServerCommands(root)), 60, 1);
            server.Connect();
            return server;
        }
    }
}

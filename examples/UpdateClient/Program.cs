// Example host of Coordinator.Client. Usage:
//   UpdateClient.exe <database IP> <component> <POS id>
// It registers with the update server and waits for "do_update". UpgradeCoordinator starts it
// again after an update with the single argument NoCheckUpdate.
using System;
using System.Threading;

namespace UpdateClient
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            if (args.Length == 1 && args[0] == "NoCheckUpdate")
            {
                Console.WriteLine("Started again after the update (NoCheckUpdate)");
                return;
            }
            Coordinator.Client.Init(args[0], args[1], args[2]);
            Console.WriteLine("Registered as POS " + args[2] + "; waiting for do_update");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

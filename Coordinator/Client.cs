/*
 * Connects this process to the server as a peer named by the POS ID and then waits for commands.
 * When the server sends do_update, a background thread pauses one second and builds an Upgrade to
 * look for newer version folders. Only if such folders exist does it launch
 * UpgradeCoordinator.exe, passing the values stored by Init.
 */
using ConnectivityAPI.Interfaces;
using ConnectivityAPI.P2P;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;

namespace Coordinator
{
    public static class Client
    {
        private static string _databaseIP;
        private static string _componentName;
        private static string _posID;

        internal static P2PClient P2PClient { get; private set; }

        public static void Init(string databaseIP, string componentName, string posID)
        {
            try
            {
                _databaseIP = databaseIP;
                _componentName = componentName;
                _posID = posID;
                // Prefixing the value with two backslashes makes it parse as a UNC path, so Host
                // keeps only the server part: an address followed by a backslash and an instance
                // name yields just the address. That part must be a literal IP for IPAddress.Parse
                // to accept it.
                P2PClient = new P2PClient(new P2PConfiguration(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(new Uri("\\\\" + databaseIP).Host), 54357), posID, default(TimeSpan), new ClientCommandReceiver()), 60, 1);

                P2PClient.Connect();
                P2PClient.SendCommand("register", "server", null, false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private static void DoUpdate()
        {
            var upgrade = new Upgrade(_databaseIP, _componentName, _posID);
            if (upgrade.CanRunCoordinator)
            {
                var args = new List<string>();
                // The arguments go in this order: entry assembly path, current process name,
                // database IP, component name and POS ID. The upgrader is started from the entry
                // assembly's folder.
                args.Add(Assembly.GetEntryAssembly().Location);
                args.Add(Process.GetCurrentProcess().ProcessName);
                args.Add(_databaseIP);
                args.Add(_componentName);
                args.Add(_posID);
                Helpers.ProcessHelper.StartProcess(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "UpgradeCoordinator.exe"), args.ToArray());
            }
        }

        private class ClientCommandReceiver : ICommand
        {
            public void CommandReceived(string commandName, object userData, string senderUsername)
            {
                if (commandName == "do_update")
                {
                    var thread = new Thread(() =>
                    {
                        Thread.Sleep(1000);
                        DoUpdate();
                    })
                    {
                        IsBackground = true
                    };
                    thread.Start();
                }
            }

            /// <summary>
            /// No command returns a value to its sender.
            /// </summary>
            public object CommandReceivedReturnValue(string commandName, object userData, string senderUsername)
            {
                return null;
            }
        }
    }
}

// Stand-in for the peer "server" of the suite's update server (not in this repository): it answers
// the commands that Coordinator sends, serving the files under one root folder.
using System;
using System.IO;
using System.Linq;
using ConnectivityAPI.Interfaces;
using Newtonsoft.Json;

namespace UpdateServer
{
    internal class ServerCommands : ICommand
    {
        private readonly string _root;

        internal ServerCommands(string root)
        {
            _root = root;
        }

        public void CommandReceived(string commandName, object userData, string senderUsername)
        {
            if (commandName == "register")
                Console.WriteLine("register " + senderUsername);
            else if (commandName == "update_done")
                Console.WriteLine("update_done " + userData);
        }

        public object CommandReceivedReturnValue(string commandName, object userData, string senderUsername)
        {
            // Paths come with backslashes, as Windows writes them.
            var path = Path.Combine(_root, ((string)userData).Replace('\\', Path.DirectorySeparatorChar));
            if (commandName == "get_directory" && Directory.Exists(path))
            {
                // A Windows share lists folders in name order.
                var folders = new DirectoryInfo(path).GetDirectories().OrderBy(o => o.Name, StringComparer.OrdinalIgnoreCase).ToArray();
                return JsonConvert.SerializeObject(folders);
            }
            if (commandName == "get_file" && File.Exists(path))
                return File.ReadAllBytes(path);
            return null;
        }
    }
}

/*
 * Fetches update files and folder listings from the server over peer-to-peer commands. Each call
 * opens its own client under a random name, sends one command to the peer named server and
 * disposes the client afterwards. Calls share only the endpoint configuration.
 */
using ConnectivityAPI.P2P;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;

namespace Coordinator.Helpers
{
    internal class SharedFolder
    {
        private P2PConfiguration config;
        public SharedFolder(string serverIP)
        {
            config = new P2PConfiguration(new IPEndPoint(IPAddress.Parse(serverIP), 54357), "client" + Guid.NewGuid().ToString(), 
                default(TimeSpan), null);
        }

        public byte[] GetFile(string subFolder, int version, string fileSubPath)
        {
            using (var client = new P2PClient(config, 300, 1))
            {
                client.Connect();
                // Builds a relative path such as Update\1235\FILES_INFO.ini, and the reply is cast
                // to a byte array.
                var cmd = subFolder + "\\" + version.ToString() + "\\" + fileSubPath;
                var result = client.SendCommandAndWaitForResult<object>("get_file", "server", cmd, true);
                return (byte[])result;
            }
        }

        public DirectoryInfo[] GetDirectories(string subFolder)
        {
            using (var client = new P2PClient(config, 300, 1))
            {
                client.Connect();
                var result = client.SendCommandAndWaitForResult<string>("get_directory", "server", subFolder, true);
                // The JSON reply is deserialized into DirectoryInfo objects, and Upgrade reads
                // only their names.
                return JsonConvert.DeserializeObject<DirectoryInfo[]>(result);
            }
        }

        public void UpdateFinish(string posID)
        {
            // Any failure to notify the server is ignored.
            try
            {
                using (var client = new P2PClient(config, 15, 1))
                {
                    client.Connect();
                    client.SendCommand("update_done", "server", posID, false);
                }
            }
            catch
            {
            }
        }
    }
}

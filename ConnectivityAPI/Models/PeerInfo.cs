using System.Net.Sockets;
using ConnectivityAPI.Packets;
using ConnectivityAPI.TurnProtocol;

namespace ConnectivityAPI.Models
{
    /// <summary>
    /// Class that contains all the information about a connected peer.
    /// </summary>
    public class PeerInfo
    {
        public string Username { get; set; }

        internal MySocket TCPClient { get; set; }

        internal object sendLock = new object();

        /// <summary>
        /// Disconnects the client.
        /// </summary>
        /// <param name="Client">The client.</param>
        internal void DisconnectClient(MySocket Client)
        {
            // Closes the socket of the client passed in, which need not be this peer's TCPClient.
            // No lock is taken here.
            Client.Socket.Close();
        }
    }
}

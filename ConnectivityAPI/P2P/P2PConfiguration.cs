using System;
using System.Net;
using ConnectivityAPI.Interfaces;

namespace ConnectivityAPI.P2P
{
    /// <summary>
    /// Configuration Struct Used to setup the P2PManager.
    /// </summary>
    public struct P2PConfiguration
    {
        /// <summary>
        /// Gets or sets the local peer Username.
        /// local peer username must be unique in the pool.
        /// </summary>
        //If Username is already exist, the server will raise and exception when connecting process accured.
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets the TURN server IPEndPoint.
        /// </summary>
        public IPEndPoint ServerAddress { get; set; }

        /// <summary>
        /// Gets or sets the Time-out for the client keep alive signal, 
        /// so when the server arrive to this timeout without accepting keep alive signal, 
        /// the client will arrange to termination.
        /// </summary>
        public TimeSpan KeepAliveInterval { get; set; }

        /// <summary>
        /// Gets or sets the module that should handle incoming commands.
        /// </summary>
        public ICommand CommandReceiver { get; set; }

        /// <summary>
        /// P2PConfigration Constructor.
        /// </summary>
        /// <param name="serverIP"> The IPEndPoint of the TURN server</param>
        /// <param name="username"> The local peer username must be unique in the pool</param>
        /// <param name="keepAliveSpan">The Time-out for the client keep alive signal</param>
        /// <param name="commandReceiverObject">the module that should handle incoming commands</param>
        public P2PConfiguration(IPEndPoint serverIP, string username, TimeSpan keepAliveSpan, ICommand commandReceiverObject)
        {
            // Being a struct, each assignment copies it, though ServerAddress and CommandReceiver
            // still point to the same objects. A default instance skips this constructor, so it
            // has null Username, ServerAddress and CommandReceiver and a zero KeepAliveInterval.
            ServerAddress = serverIP;
            Username = username;
            CommandReceiver = commandReceiverObject;
            KeepAliveInterval = keepAliveSpan;
        }
    }
}

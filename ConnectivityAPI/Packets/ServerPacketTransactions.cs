namespace ConnectivityAPI.Packets
{
    /// <summary>
    /// Client Used these enums to send different kind of requests to the TURN server accordingly.
    /// </summary>
    internal enum ServerPacketTransactions
    {
        /// <summary>
        /// The sender send byte array on this packets, the TURN server get this packets and forward the byte array to the created a link between the sender and the destination.
        /// </summary>
        RawDataExchange,

        /// <summary>
        /// The sender send's a command to destination inform the destination peer to execute the command.
        /// </summary>
        SendToClient,

        /// <summary>
        /// The sender send's a command to destination inform the destination peer to execute the command and adds an entry to the TURN about execution result.
        /// </summary>
        ReturnResultToSender,
       
        ///<summary>
        /// When peer starts, he sends this packet type with his peer contact data to the server. and stay connected to the server until peer finish execution.
        /// </summary>
        RegisterUser,

        ///<summary>
        /// The sender send's a command to destination and wait until destination send back a result.
        /// </summary>
        SendToClientAndWaitForResult,

        ///<summary>
        /// Request from the TURN server to send all connected peers.
        /// </summary>
        GetConnectedPeer,
        
        ///<summary>
        /// Keep connection here alive
        /// </summary>
        KeepAlive,
        /// <summary>
        /// Numbers follow declaration order and do not line up with ClientPacketTransactions:
        /// KeepAlive is 6 here but 5 there, and 3 here is RegisterUser. Add new members at the end
        /// to keep existing numbers.
        /// </summary>
        ClientExist
    }
}

namespace ConnectivityAPI.Packets
{
    /// <summary>
    /// TURN server process requests sent by the client accordingly to this flags.
    /// </summary>
    internal enum ClientPacketTransactions
    {
        /// <summary>
        /// Both peer initiated connection for pure data exchange. 
        /// when this value is initiated the TURN server forward the peer data.
        /// </summary>
        RawDataExchange,

        /// <summary>
        /// Local peer is telling the TURN server to inform the destination peer to execute the local peer's has sent.
        /// </summary>
        ExecuteInClient,


        /// <summary>
        /// Local peer is telling the TURN server to inform the destination peer to execute the local peer's has sent and add an entry to the TURN about execution result.
        /// </summary>
        ExecuteInClientAndReturnResult,

        /// <summary>
        /// Client respond to ExecuteInClientAndReturnResult packet and set the returnResult value.
        /// </summary>
        ReturnResultToClient,

        /// <summary>
        /// Members have no explicit values, so each number comes from its position, and KeepAlive
        /// is 5 here. Inserting or reordering members shifts the numbers carried by serialized
        /// packets.
        /// </summary>
        PeerUsernameList,
        KeepAlive,
        ServerCommandRead,
        Check
    }
}

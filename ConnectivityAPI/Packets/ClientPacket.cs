using ConnectivityAPI.Serializers;
using System;

namespace ConnectivityAPI.Packets
{
    /// <summary>
    /// Packet is being sent from the client to the TURN server.
    /// </summary>
    [Serializable()]
    class ClientPacket
    {
        /// <summary>
        /// Transaction that describe what the TURN server shall do with the Data.
        /// </summary>
        internal ClientPacketTransactions Transaction { get; private set; }

        /// <summary>
        /// The data that was sent from the remote peer.
        /// </summary>
        internal byte[] RawData { get; private set; }

        /// <summary>
        /// Keeps the caller's array itself, not a copy, so changing it before ToByteArray changes
        /// what is sent.
        /// </summary>
        internal ClientPacket(byte[] data, ClientPacketTransactions transactionType)
        {
            RawData = data;
            Transaction = transactionType;

        }

        internal byte[] ToByteArray()
        {
            return BinarySerializer.SerializeToByte(this);
        }


    }
}

using ConnectivityAPI.Serializers;
using System;

namespace ConnectivityAPI.Packets
{
    /// <summary>
    /// Packet is being sent from the TURN server to the client.
    /// </summary>
    [Serializable()]
    internal class ServerPacket
    {
        /// <summary>
        /// Transaction that describe what the local peer shall do with the Data (How to handle the data).
        /// </summary>
        internal ServerPacketTransactions Transaction { get; private set; }

        /// <summary>
        /// The data that was sent from the remote peer.
        /// </summary>
        internal byte[] RawData { get; private set; }

        /// <summary>
        /// if Transaction is sendToClient, the Sender has to specify the send destination.
        /// </summary>
        internal string DestinationUsername { get; set; }

        /// <summary>
        /// DestinationUsername is not set here and stays null until it is assigned after
        /// construction.
        /// </summary>
        internal ServerPacket(byte[] data, ServerPacketTransactions transactionType)
        {
            // The caller's array is kept by reference, not copied, so later changes to it show up
            // in ToByteArray.
            RawData = data;
            Transaction = transactionType;

        }

        internal byte[] ToByteArray()
        {
            return BinarySerializer.SerializeToByte(this);
        }

    }
}

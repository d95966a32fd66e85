using ConnectivityAPI.Serializers;
using System;
using ConnectivityAPI.Util;

namespace ConnectivityAPI.Models
{
    /// <summary>
    /// This kind of packet is sent by MultipeerModel everytime a command is sent by API user.
    /// </summary>
    [Serializable()]
    class CommandPacket
    {
        /// <summary>
        /// Holds the object itself, or its serialized and compressed bytes when UseCompression is
        /// true. Changing UseCompression after the data is set leaves the two out of step.
        /// </summary>
        Object _commandUserData;

        /// <summary>
        /// CommandPacket Constructor.
        /// </summary>
        /// <param name="commandName">The command's name</param>
        /// <param name="senderUsername">The sender username</param>
        /// <param name="targetUsername">The receiver username</param>
        /// <param name="useCompression">Indicate whether compression of the inner data is required</param>
        /// <param name="commandUserdata">The command data</param>
        public CommandPacket(string commandName, string senderUsername, string targetUsername, bool useCompression, Object commandUserdata)
        {
            CommandName = commandName;
            TargetUsername = targetUsername;
            SenderUsername = senderUsername;
            // UseCompression must be set before CommandUserData, because the setter reads it to
            // decide whether to compress. In the other order the getter would later cast
            // uncompressed data to byte[].
            UseCompression = useCompression;
            CommandUserData = commandUserdata;
        }

        /// <summary>
        /// Gets the command's name
        /// </summary>
        internal string CommandName { get; set; }

        /// <summary>
        /// Gets the sender username.
        /// </summary>
        internal string SenderUsername { get; set; }

        /// <summary>
        /// Gets the receiver username.
        /// </summary>
        internal string TargetUsername { get; set; }

        /// <summary>
        /// Gets or sets the id that pairs a returned result with the command that asked for it.
        /// </summary>
        internal Guid CommandId { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Gets whether payload should br compressed.
        /// </summary>
        internal bool UseCompression { get; set; }

        /// <summary>
        /// Gets or sets the command data.
        /// </summary>
        internal Object CommandUserData
        {
            // With compression on, each read deserializes a new object from the stored bytes.
            get
            {
                if (UseCompression)
                    return ExtractData((byte[])_commandUserData);
                else
                    return _commandUserData;
            }
            set
            {
                if (UseCompression)
                    _commandUserData = CompressData(value);
                else
                    _commandUserData = value;
            }
        }

        static Object ExtractData(byte[] commandData)
        {
            // Null is stored as an empty array and comes back as null, so null survives a
            // compressed round trip.
            if (commandData.Length == 0)
                return null;

            return BinarySerializer.DeserializeFromByte<Object>(Compression.Decompress(commandData));
        }

        static byte[] CompressData(Object commandData)
        {
            if (commandData == null)
                return new byte[0];
            else
                return Compression.Compress(BinarySerializer.SerializeToByte(commandData));
        }
    }
}

/*
 * Converts an object graph to a byte array with BinaryFormatter and back again; the bytes carry
 * .NET type names, so the reading side needs the same types loaded.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace ConnectivityAPI.Serializers
{
    /// <summary>
    /// Turns packets and command data into bytes and back.
    /// </summary>
    internal static class BinarySerializer
    {
        internal static byte[] SerializeToByte(object obj)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        internal static T DeserializeFromByte<T>(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                // The cast throws InvalidCastException when the stored object is not a T.
                return (T)new BinaryFormatter().Deserialize(stream);
            }
        }
    }
}

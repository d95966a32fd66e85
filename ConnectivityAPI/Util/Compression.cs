/*
 * GZip-compresses a byte array into a new array and expands such an array again, using fresh
 * in-memory streams on each call and keeping no state between calls.
 */
using System.IO;
using System.IO.Compression;

namespace ConnectivityAPI.Util
{
    /// <summary>
    /// GZip compression of command data.
    /// </summary>
    internal static class Compression
    {
        internal static byte[] Compress(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                using (var zip = new GZipStream(output, CompressionMode.Compress))
                {
                    zip.Write(data, 0, data.Length);
                }
                // ToArray is read only after the GZipStream is disposed, because disposing flushes
                // the last block and writes the GZip footer; MemoryStream.ToArray still works on
                // the closed stream.
                return output.ToArray();
            }
        }

        internal static byte[] Decompress(byte[] data)
        {
            using (var zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                zip.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}

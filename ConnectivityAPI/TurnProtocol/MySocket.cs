using System;
using System.IO;
using System.Net.Sockets;

namespace ConnectivityAPI.TurnProtocol
{
    /// <summary>
    /// A connected TCP socket that sends and receives whole packets, each one preceded by its
    /// length as four bytes.
    /// </summary>
    internal class MySocket
    {
        private readonly object _sendLock = new object();

        internal Socket Socket { get; private set; }

        internal MySocket(Socket socket)
        {
            Socket = socket;
        }

        internal void Send(byte[] packet)
        {
            var buffer = new byte[packet.Length + 4];
            BitConverter.GetBytes(packet.Length).CopyTo(buffer, 0);
            packet.CopyTo(buffer, 4);
            lock (_sendLock)
            {
                Socket.Send(buffer);
            }
        }

        /// <summary>
        /// Blocks until a whole packet arrives; throws IOException when the link is closed.
        /// </summary>
        internal byte[] Receive()
        {
            var length = BitConverter.ToInt32(ReceiveExactly(4), 0);
            return ReceiveExactly(length);
        }

        private byte[] ReceiveExactly(int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = Socket.Receive(buffer, read, count - read, SocketFlags.None);
                if (n == 0)
                    throw new IOException("Connection closed");
                read += n;
            }
            return buffer;
        }
    }
}

// Stand-in for the relay part of the suite's update server (not in this repository): it accepts
// peers on a TCP port, refuses a username that is already connected, and forwards each command to
// its destination and each result back to its sender.
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ConnectivityAPI.Models;
using ConnectivityAPI.Packets;
using ConnectivityAPI.Serializers;
using ConnectivityAPI.TurnProtocol;

namespace UpdateServer
{
    internal class Relay
    {
        private readonly TcpListener _listener;
        private readonly Dictionary<string, PeerInfo> _peers = new Dictionary<string, PeerInfo>();

        internal Relay(IPAddress address, int port)
        {
            _listener = new TcpListener(address, port);
        }

        internal void Start()
        {
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                var socket = new MySocket(_listener.AcceptSocket());
                new Thread(() => Serve(socket)) { IsBackground = true }.Start();
            }
        }

        private void Serve(MySocket socket)
        {
            PeerInfo peer = null;
            try
            {
                var register = BinarySerializer.DeserializeFromByte<ServerPacket>(socket.Receive());
                var status = BinarySerializer.DeserializeFromByte<PeerStatus>(register.RawData);
                lock (_peers)
                {
                    if (_peers.ContainsKey(status.SourceUsername))
                    {
                        socket.Send(new ServerPacket(null, ServerPacketTransactions.ClientExist).ToByteArray());
                        return;
                    }
                    peer = new PeerInfo { Username = status.SourceUsername, TCPClient = socket };
                    _peers[peer.Username] = peer;
                    socket.Send(new ServerPacket(null, ServerPacketTransactions.RegisterUser).ToByteArray());
                }

                while (true)
                {
                    var packet = BinarySerializer.DeserializeFromByte<ServerPacket>(socket.Receive());
                    ClientPacketTransactions forward;
                    if (packet.Transaction == ServerPacketTransactions.SendToClient)
                        forward = ClientPacketTransactions.ExecuteInClient;
                    else if (packet.Transaction == ServerPacketTransactions.SendToClientAndWaitForResult)
                        forward = ClientPacketTransactions.ExecuteInClientAndReturnResult;
                    else if (packet.Transaction == ServerPacketTransactions.ReturnResultToSender)
                        forward = ClientPacketTransactions.ReturnResultToClient;
                    else
                        continue;

                    PeerInfo target;
                    lock (_peers)
                    {
                        _peers.TryGetValue(packet.DestinationUsername, out target);
                    }
                    try
                    {
                        target?.TCPClient.Send(new ClientPacket(packet.RawData, forward).ToByteArray());
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            finally
            {
                lock (_peers)
                {
                    if (peer != null && _peers[peer.Username] == peer)
                        _peers.Remove(peer.Username);
                }
                socket.Socket.Close();
            }
        }
    }
}

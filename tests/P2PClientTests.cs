/*
 * Runs P2PClient against the fixture's server on loopback port 54357 and against hand-made
 * TcpListener servers. Tests register clients under distinct names via Connect, send commands
 * between them and read back what a Receiver recorded. Error cases cover a taken name, unanswered
 * commands, a silent server, a closed port and packets without a command.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ConnectivityAPI.Exceptions;
using ConnectivityAPI.Interfaces;
using ConnectivityAPI.Models;
using ConnectivityAPI.P2P;
using ConnectivityAPI.Packets;
using ConnectivityAPI.Serializers;
using ConnectivityAPI.TurnProtocol;
using Xunit;

namespace Tests
{
    [Collection("server")]
    public class P2PClientTests
    {
        private class Receiver : ICommand
        {
            /// <summary>
            /// Never reset, so Wait only tells that a first command arrived.
            /// </summary>
            public readonly ManualResetEventSlim Received = new ManualResetEventSlim();
            public string Command, Sender;
            public object Data;

            public void CommandReceived(string commandName, object userData, string senderUsername)
            {
                Command = commandName;
                Data = userData;
                Sender = senderUsername;
                Received.Set();
            }

            public object CommandReceivedReturnValue(string commandName, object userData, string senderUsername)
            {
                // For command "echo", data "abc" and sender "sender2True" this yields "echo:abc
                // from sender2True", the string WaitForResultReturnsTheTargetsAnswer expects back.
                return commandName + ":" + userData + " from " + senderUsername;
            }
        }

        private static P2PClient Connect(string username, ICommand receiver = null, int timeoutSeconds = 10, int port = 54357)
        {
            // Connect is expected to throw on failure, as ErrorPaths checks; other ports point at
            // a test's own listener.
            var client = new P2PClient(new P2PConfiguration(new IPEndPoint(IPAddress.Loopback, port), username, default(TimeSpan), receiver), timeoutSeconds, 1);
            client.Connect();
            return client;
        }

        [Fact]
        public void CommandThatPreSendDoesNotCancelReachesTheTargetWithItsDataAndSender()
        {
            var receiver = new Receiver();
            using (Connect("target1", receiver))
            using (var sender = Connect("sender1"))
            {
                // Only "stop" is cancelled: its send must throw, while "hello" still arrives with
                // 42 and the sender's name.
                sender.PreSend += (o, e) => e.Cancel = e.CommandName == "stop";
                Assert.Throws<CommandCancelledException>(() => sender.SendCommand("stop", "target1", null, false));
                sender.SendCommand("hello", "target1", 42, false);
                Assert.True(receiver.Received.Wait(5000));
                Assert.Equal("hello", receiver.Command);
                Assert.Equal(42, receiver.Data);
                Assert.Equal("sender1", receiver.Sender);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WaitForResultReturnsTheTargetsAnswer(bool useCompression)
        {
            // The True/False suffix keeps the two cases from claiming the same username.
            using (Connect("target2" + useCompression, new Receiver()))
            using (var sender = Connect("sender2" + useCompression))
            {
                var result = sender.SendCommandAndWaitForResult<string>("echo", "target2" + useCompression, "abc", useCompression);
                Assert.Equal("echo:abc from sender2" + useCompression, result);
            }
        }

        [Fact]
        public void UsernameFreedByDisposeCanBeRegisteredAgainAtOnce()
        {
            // Registers and frees the same name 1000 times; if Dispose left the name registered,
            // the next Connect would throw PeerExistException as in ErrorPaths.
            for (int i = 0; i < 1000; i++)
            {
                Connect("again").Dispose();
            }
        }

        [Fact]
        public void ErrorPaths()
        {
            using (Connect("taken"))
            {
                Assert.Throws<PeerExistException>(() => Connect("taken"));
            }

            using (var sender = Connect("sender3", timeoutSeconds: 1))
            {
                // No peer is named "nobody", so the wait under a 1-second timeout must end in
                // NoResultDueCommandStopped.
                Assert.Throws<NoResultDueCommandStopped>(() => sender.SendCommandAndWaitForResult<string>("echo", "nobody", null, false));

                // Disposing from another thread after 300 ms, before the timeout, must also end
                // the pending wait with the same exception.
                new Thread(() => { Thread.Sleep(300); sender.Dispose(); }).Start();
                Assert.Throws<NoResultDueCommandStopped>(() => sender.SendCommandAndWaitForResult<string>("echo", "nobody", null, false));
            }

            // Port 0 lets the OS pick a free port; the listener never accepts or answers, so
            // registration can't complete within 1 second.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                Assert.Throws<P2PTimeoutException>(() => Connect("x", timeoutSeconds: 1, port: ((IPEndPoint)silent.LocalEndpoint).Port));
            }
            finally
            {
                silent.Stop();
            }

            var unreachable = new P2PClient(new P2PConfiguration(new IPEndPoint(IPAddress.Loopback, 1), "x", default(TimeSpan), null), 1, 1);
            Assert.Throws<ConnectionFailed>(() => unreachable.Connect());
        }

        [Fact]
        public void ReceiveLoopPassesOverPacketsThatCarryNoCommand()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Plays the server by hand: reads the registration request, confirms it, then sends a
            // KeepAlive packet with no data before the ExecuteInClient packet holding the
            // serialized command; the receiver must still get "do_update", so the loop has to skip
            // the first packet.
            var server = new Thread(() =>
            {
                var socket = new MySocket(listener.AcceptSocket());
                socket.Receive();
                socket.Send(new ServerPacket(null, ServerPacketTransactions.RegisterUser).ToByteArray());
                socket.Send(new ClientPacket(null, ClientPacketTransactions.KeepAlive).ToByteArray());
                var command = new CommandPacket("do_update", "server", "pos", false, null);
                socket.Send(new ClientPacket(BinarySerializer.SerializeToByte(command), ClientPacketTransactions.ExecuteInClient).ToByteArray());
            });
            server.Start();
            var receiver = new Receiver();
            var client = Connect("pos", receiver, 1, ((IPEndPoint)listener.LocalEndpoint).Port);
            Assert.True(receiver.Received.Wait(5000));
            Assert.Equal("do_update", receiver.Command);
            client.Dispose();
            listener.Stop();
        }
    }
}

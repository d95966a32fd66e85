using System;
using System.Net;
using System.Threading;
using ConnectivityAPI.Exceptions;
using ConnectivityAPI.Interfaces;
using ConnectivityAPI.P2P;
using Xunit;

namespace Tests
{
    [Collection("server")]
    public class P2PClientTests
    {
        private class Receiver : ICommand
        {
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
                return commandName + ":" + userData + " from " + senderUsername;
            }
        }

        private static P2PClient Connect(string username, ICommand receiver = null, int timeoutSeconds = 10)
        {
            var client = new P2PClient(new P2PConfiguration(new IPEndPoint(IPAddress.Loopback, 54357), username, default(TimeSpan), receiver), timeoutSeconds, 1);
            client.Connect();
            return client;
        }

        [Fact]
        public void CommandReachesTheTargetWithItsDataAndSender()
        {
            var receiver = new Receiver();
            using (Connect("target1", receiver))
            using (var sender = Connect("sender1"))
            {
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
            using (Connect("target2" + useCompression, new Receiver()))
            using (var sender = Connect("sender2" + useCompression))
            {
                var result = sender.SendCommandAndWaitForResult<string>("echo", "target2" + useCompression, "abc", useCompression);
                Assert.Equal("echo:abc from sender2" + useCompression, result);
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
                Assert.Throws<P2PTimeoutException>(() => sender.SendCommandAndWaitForResult<string>("echo", "nobody", null, false));

                new Thread(() => { Thread.Sleep(300); sender.Dispose(); }).Start();
                Assert.Throws<NoResultDueCommandStopped>(() => sender.SendCommandAndWaitForResult<string>("echo", "nobody", null, false));

                sender.PreSend += (o, e) => e.Cancel = e.CommandName == "stop";
                Assert.Throws<CommandCancelledException>(() => sender.SendCommand("stop", "nobody", null, false));
            }

            var unreachable = new P2PClient(new P2PConfiguration(new IPEndPoint(IPAddress.Loopback, 1), "x", default(TimeSpan), null), 1, 1);
            Assert.Throws<ConnectionFailed>(() => unreachable.Connect());
        }
    }
}

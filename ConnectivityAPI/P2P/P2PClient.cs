/*
 * Registers a username with a server over TCP and then exchanges command packets with other peers
 * through that server. Connect retries the socket and bounds the registration answer by the
 * time-out. It then starts a background receive loop and an optional keep-alive timer. Sent
 * commands pass PreSend in CreateCommand and go out through Send, and results being waited for sit
 * in _pendingResults under their CommandId until the receive loop completes them. Incoming
 * commands run on the thread pool through Execute, and StopPendingResults fails every open wait
 * when the loop ends or Dispose runs.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ConnectivityAPI.Exceptions;
using ConnectivityAPI.Models;
using ConnectivityAPI.Packets;
using ConnectivityAPI.Serializers;
using ConnectivityAPI.TurnProtocol;

namespace ConnectivityAPI.P2P
{
    /// <summary>
    /// A peer of the TURN server: it sends commands to other peers by username and hands the
    /// commands it receives to the configuration's CommandReceiver.
    /// </summary>
    public class P2PClient : IDisposable
    {
        private readonly P2PConfiguration _configuration;
        private readonly TimeSpan _resultTimeout;
        private readonly int _connectAttempts;
        /// <summary>
        /// Shared by calling threads and the receive thread, so every access locks on the
        /// dictionary itself.
        /// </summary>
        private readonly Dictionary<Guid, TaskCompletionSource<object>> _pendingResults = new Dictionary<Guid, TaskCompletionSource<object>>();
        /// <summary>
        /// Null until a socket connects; Connect's retry loop runs only while it is null.
        /// </summary>
        private MySocket _socket;
        private Thread _receiveThread;
        private Timer _keepAliveTimer;

        /// <summary>
        /// Raised before each command is sent; setting Cancel stops the command.
        /// </summary>
        public event EventHandler<PreSendArgs> PreSend;

        /// <summary>
        /// P2PClient Constructor.
        /// </summary>
        /// <param name="configuration">The server address, the local username and the command receiver</param>
        /// <param name="resultTimeoutSeconds">How long Connect waits for the registration's answer, SendCommandAndWaitForResult for the result and Dispose for the server to close the link</param>
        /// <param name="connectAttempts">How many times Connect tries to reach the server</param>
        public P2PClient(P2PConfiguration configuration, int resultTimeoutSeconds, int connectAttempts)
        {
            _configuration = configuration;
            _resultTimeout = TimeSpan.FromSeconds(resultTimeoutSeconds);
            _connectAttempts = connectAttempts;
        }

        /// <summary>
        /// Connects to the server and registers the local username. Throws P2PTimeoutException when
        /// the server does not answer the registration within the time-out.
        /// </summary>
        public void Connect()
        {
            // With connectAttempts 3, failures on attempts 1 and 2 close that socket and retry,
            // and a failure on attempt 3 throws ConnectionFailed; with 0 or less the first failure
            // throws.
            for (int attempt = 1; _socket == null; attempt++)
            {
                var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                try
                {
                    socket.Connect(_configuration.ServerAddress);
                    _socket = new MySocket(socket);
                }
                catch (SocketException ex)
                {
                    socket.Close();
                    if (attempt >= _connectAttempts)
                        throw new ConnectionFailed(ex.Message);
                }
            }

            ServerPacket answer = null;
            try
            {
                var status = new PeerStatus(PeerStatus.Status.Register, _configuration.Username);
                _socket.Send(new ServerPacket(BinarySerializer.SerializeToByte(status), ServerPacketTransactions.RegisterUser).ToByteArray());
                // Receive has no limit of its own, so it runs on a task that Wait bounds; after a
                // time-out the task stays blocked until the socket is closed below.
                var receive = Task.Run(() => BinarySerializer.DeserializeFromByte<ServerPacket>(_socket.Receive()));
                if (receive.Wait(_resultTimeout))
                    answer = receive.Result;
            }
            catch (Exception ex)
            {
                _socket.Socket.Close();
                // A receive failure arrives wrapped in an AggregateException from Wait, so the
                // inner message is reported.
                throw new ConnectionFailed((ex.InnerException ?? ex).Message);
            }
            if (answer == null)
            {
                _socket.Socket.Close();
                throw new P2PTimeoutException("No answer from the server to the registration of " + _configuration.Username);
            }
            // Any answer other than ClientExist counts as a successful registration.
            if (answer.Transaction == ServerPacketTransactions.ClientExist)
            {
                _socket.Socket.Close();
                throw new PeerExistException();
            }

            // Started only after the registration answer is read, so the loop never takes that
            // packet; as a background thread it does not keep the process alive.
            _receiveThread = new Thread(ReceiveLoop) { IsBackground = true };
            _receiveThread.Start();
            if (_configuration.KeepAliveInterval > TimeSpan.Zero)
            {
                // The first keep-alive goes after one interval, then one per interval; a zero or
                // negative interval sends none.
                _keepAliveTimer = new Timer(o => SendKeepAlive(), null, _configuration.KeepAliveInterval, _configuration.KeepAliveInterval);
            }
        }

        /// <summary>
        /// Sends a command to the target peer without waiting for it to run.
        /// </summary>
        public void SendCommand(string commandName, string targetUsername, object userData, bool useCompression)
        {
            var command = CreateCommand(commandName, targetUsername, userData, useCompression);
            Send(command, ServerPacketTransactions.SendToClient, targetUsername);
        }

        /// <summary>
        /// Sends a command to the target peer and returns what its CommandReceivedReturnValue returned.
        /// Throws NoResultDueCommandStopped when no result comes back within the time-out, or when
        /// the wait is stopped by Dispose or a lost link.
        /// </summary>
        public T SendCommandAndWaitForResult<T>(string commandName, string targetUsername, object userData, bool useCompression)
        {
            var command = CreateCommand(commandName, targetUsername, userData, useCompression);
            var pending = new TaskCompletionSource<object>();
            lock (_pendingResults)
            {
                // Added before sending, so a result that arrives at once still finds its entry.
                _pendingResults[command.CommandId] = pending;
            }
            try
            {
                Send(command, ServerPacketTransactions.SendToClientAndWaitForResult, targetUsername);
                // If Dispose or the receive loop fails the task, Wait throws an
                // AggregateException, which the catch below turns into the same exception.
                if (!pending.Task.Wait(_resultTimeout))
                    throw new NoResultDueCommandStopped();
            }
            catch (AggregateException)
            {
                throw new NoResultDueCommandStopped();
            }
            finally
            {
                lock (_pendingResults)
                {
                    // Removed in every outcome, so the dictionary holds only commands still being
                    // waited for.
                    _pendingResults.Remove(command.CommandId);
                }
            }
            // The cast throws if the peer returned another type, or null where T is a value type.
            return (T)pending.Task.Result;
        }

        /// <summary>
        /// Ends the link and waits, within the time-out, until the server has closed its side, so
        /// that the username can be registered again at once.
        /// </summary>
        public void Dispose()
        {
            _keepAliveTimer?.Dispose();
            try
            {
                // Closing the send side lets the server end the link; the server's close then
                // makes Receive throw and the receive loop finish. Errors here are ignored.
                _socket?.Socket.Shutdown(SocketShutdown.Send);
            }
            catch
            {
            }
            // Skipped when Dispose runs on the receive thread, which would otherwise wait on
            // itself for the whole time-out.
            if (_receiveThread != null && _receiveThread != Thread.CurrentThread)
                _receiveThread.Join(_resultTimeout);
            _socket?.Socket.Close();
            // Fails the waits left open, for example when the join timed out before the loop
            // ended.
            StopPendingResults();
        }

        private CommandPacket CreateCommand(string commandName, string targetUsername, object userData, bool useCompression)
        {
            var args = new PreSendArgs { CommandName = commandName, TargetUsername = targetUsername };
            // Handlers run on the caller's thread, and any one of them can set Cancel.
            PreSend?.Invoke(this, args);
            if (args.Cancel)
                throw new CommandCancelledException("Command " + commandName + " was cancelled");
            return new CommandPacket(commandName, _configuration.Username, targetUsername, useCompression, userData);
        }

        private void Send(CommandPacket command, ServerPacketTransactions transaction, string targetUsername)
        {
            // DestinationUsername names the peer the server should deliver the packet to.
            var packet = new ServerPacket(BinarySerializer.SerializeToByte(command), transaction) { DestinationUsername = targetUsername };
            _socket.Send(packet.ToByteArray());
        }

        private void SendKeepAlive()
        {
            try
            {
                // Runs on a timer thread; a send failure is swallowed here, and a dead link ends
                // the receive loop instead.
                _socket.Send(new ServerPacket(null, ServerPacketTransactions.KeepAlive).ToByteArray());
            }
            catch
            {
            }
        }

        private void ReceiveLoop()
        {
            try
            {
                while (true)
                {
                    var packet = BinarySerializer.DeserializeFromByte<ClientPacket>(_socket.Receive());
                    // Packets of any other transaction are skipped.
                    if (packet.Transaction != ClientPacketTransactions.ExecuteInClient
                        && packet.Transaction != ClientPacketTransactions.ExecuteInClientAndReturnResult
                        && packet.Transaction != ClientPacketTransactions.ReturnResultToClient)
                        continue;
                    var command = BinarySerializer.DeserializeFromByte<CommandPacket>(packet.RawData);
                    if (packet.Transaction == ClientPacketTransactions.ReturnResultToClient)
                    {
                        TaskCompletionSource<object> pending;
                        lock (_pendingResults)
                        {
                            _pendingResults.TryGetValue(command.CommandId, out pending);
                        }
                        // A result whose command is no longer waiting, for example after its
                        // time-out, is dropped.
                        pending?.TrySetResult(command.CommandUserData);
                    }
                    else
                    {
                        // Commands run on the thread pool so that a slow receiver does not hold up
                        // later packets, including results that other callers wait for.
                        ThreadPool.QueueUserWorkItem(o => Execute(command, packet.Transaction));
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Runs on every exit, such as the IOException from a closed link, so no caller
                // keeps waiting for a result that cannot come.
                StopPendingResults();
            }
        }

        private void Execute(CommandPacket command, ClientPacketTransactions transaction)
        {
            // Any exception from the receiver or from sending is swallowed; a failed command that
            // expects a result sends no answer, so its sender waits until its time-out.
            try
            {
                var receiver = _configuration.CommandReceiver;
                if (transaction == ClientPacketTransactions.ExecuteInClient)
                {
                    // With no receiver configured, the command is ignored.
                    receiver?.CommandReceived(command.CommandName, command.CommandUserData, command.SenderUsername);
                }
                else if (transaction == ClientPacketTransactions.ExecuteInClientAndReturnResult)
                {
                    // With no receiver the result is null, and an answer is still sent, so the
                    // sender's wait ends with null.
                    var result = receiver?.CommandReceivedReturnValue(command.CommandName, command.CommandUserData, command.SenderUsername);
                    // The incoming CommandId is kept so the sender's receive loop matches the
                    // answer to its wait.
                    var answer = new CommandPacket(command.CommandName, _configuration.Username, command.SenderUsername, command.UseCompression, result)
                    {
                        CommandId = command.CommandId
                    };
                    Send(answer, ServerPacketTransactions.ReturnResultToSender, command.SenderUsername);
                }
            }
            catch
            {
            }
        }

        private void StopPendingResults()
        {
            lock (_pendingResults)
            {
                foreach (var pending in _pendingResults.Values)
                {
                    // Entries already completed ignore this; entries stay in the dictionary, since
                    // each waiting caller removes its own.
                    pending.TrySetException(new NoResultDueCommandStopped());
                }
            }
        }
    }
}

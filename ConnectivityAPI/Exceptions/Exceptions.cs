/*
 * Defines the exceptions of the connectivity layer as plain subclasses of Exception that add no
 * state. Three take a caller's message, while NoResultDueCommandStopped and PeerExistException
 * always pass a fixed text.
 */
using System;

namespace ConnectivityAPI.Exceptions
{
    public class CommandCancelledException : Exception
    {
        public CommandCancelledException(string message)
            : base(message)
        {

        }
    }

    public class P2PTimeoutException : Exception
    {
        public P2PTimeoutException(string message)
            :base(message)
        {

        }
    }

    public class ConnectionFailed : Exception
    {
        public ConnectionFailed(string message)
            : base(message)
        {

        }
    }

    public class NoResultDueCommandStopped : Exception
    {
        public NoResultDueCommandStopped() : base("No Result Back Due to timeout")
        {
        }
    }

    public class PeerExistException : Exception
    {
        /// <summary>
        /// Takes no arguments, so the thrown message cannot say which username clashed.
        /// </summary>
        public PeerExistException():base ("Username is already exist for other client")
        {
            
        }
    }
}

using System;

namespace ConnectivityAPI.Models
{
    /// <summary>
    /// Object that represents a ping that users send to check other user's status.
    /// </summary>
    [Serializable()]
    internal class PeerStatus
    {
        /// <summary>
        /// PeerStatus Constructor.
        /// </summary>
        /// <param name="status">The peer's status</param>
        /// <param name="sourceUsername">The peer's username</param>
        /// <param name="userData">Additional data in the packet</param>
        public PeerStatus(Status status, string sourceUsername, object userData = null)
        {
            // All properties have private setters, so a PeerStatus cannot change once built.
            SourceUsername = sourceUsername;
            CurrentStatus = status;
            // UserData defaults to null, so a status can be sent with no extra data. Register is
            // the only status and, as the first member, is also the default value 0.
            UserData = userData;
        }

        /// <summary>
        /// Different kinds of status to represent what the destination peer should do with this class data.
        /// </summary>
        public enum Status
        {
            //When peer starts, he sends this peer contact data to the server.
            Register,
        }

        /// <summary>
        /// Gets the peer status
        /// </summary>
        public Status CurrentStatus { get; private set; }

        /// <summary>
        /// Gets the peer's username.
        /// </summary>
        public string SourceUsername { get; private set; }

        /// <summary>
        /// Gets the additional user data in the packet.
        /// </summary>
        public object UserData { get; private set; }
    }
}

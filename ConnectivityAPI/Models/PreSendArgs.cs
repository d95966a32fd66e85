using System;

namespace ConnectivityAPI.Models
{
    /// <summary>
    /// The event arguments of the preSend Event
    /// </summary>
    public class PreSendArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets if to cancel the command
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// These are set after construction, since the only constructor takes no arguments.
        /// </summary>
        public string CommandName { get; set; }

        public string TargetUsername { get; set; }

        public PreSendArgs()
        {
            
        }
    }
}

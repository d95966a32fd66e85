namespace ConnectivityAPI.Interfaces
{
    /// <summary>
    /// implementation of a module that should handle incoming commands.
    /// </summary>
    public interface ICommand
    {
        /// <summary>
        /// This method is called when command is received.
        /// </summary>
        /// <param name="commandName">The name of the received command</param>
        /// <param name="userData">The data received with the command</param>
        /// <param name="senderUsername">The username of the command's sender</param>
        void CommandReceived(string commandName, object userData, string senderUsername);

        /// <summary>
        /// This method is called when command with return value is received.
        /// </summary>
        /// <param name="commandName">The name of the received command</param>
        /// <param name="userData">The data received with the command</param>
        /// <param name="senderUsername">The username of the command's sender</param>
        /// <returns>The result to send back to the command's sender</returns>
        object CommandReceivedReturnValue(string commandName, object userData, string senderUsername);
    }
}

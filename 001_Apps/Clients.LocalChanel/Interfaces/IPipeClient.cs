namespace Clients.LocalChanel.Interfaces
{
    /// <summary>
    /// Sends messages to an app on this machine over its named pipe.
    /// </summary>
    public interface IPipeClient
    {
        void StartClient();

        /// <summary>Sends the message as one line of JSON; false where the pipe could not be reached.</summary>
        bool SendMessage(object message);
    }
}

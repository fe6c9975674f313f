namespace BestHTTP.ServerSentEvents
{
    /// <summary>
    /// Server-Sent Events states.
    /// </summary>
    public enum States
    {
        /// <summary>
        /// The connection has not yet been established.
        /// </summary>
        Initial,

        /// <summary>
        /// The connection has not yet been established, or it was closed and the user agent is reconnecting. 
        /// </summary>
        Connecting,

        /// <summary>
        /// The user agent has an open connection and is dispatching events as it receives them.
        /// </summary>
        Open,

        /// <summary>
        /// It's between retries.
        /// </summary>
        Retrying,

        /// <summary>
        /// The Close function was called.
        /// </summary>
        Closing,

        /// <summary>
        /// The connection has been closed or could not be opened. 
        /// </summary>
        Closed
    }
}

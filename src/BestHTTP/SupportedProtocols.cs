namespace BestHTTP
{
    /// <summary>
    /// Represents the protocol that is used to communicate with an intermediate proxy.
    /// </summary>
    public enum SupportedProtocols
    {
        /// <summary>
        /// Unknown comes first, so an unset value reads as Unknown.
        /// </summary>
        Unknown,
        HTTP,
        WebSocket,
        ServerSentEvents
    }
}

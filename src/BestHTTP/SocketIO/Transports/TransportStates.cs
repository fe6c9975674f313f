namespace BestHTTP.SocketIO.Transports
{
    /// <summary>
    /// Current state of a transport instance.
    /// </summary>
    public enum TransportStates
    {
        /// <summary>
        /// Connecting is 0, so an unset state reads as Connecting.
        /// </summary>
        Connecting,
        Opening,
        Open,
        Closed,
        Paused
    }
}

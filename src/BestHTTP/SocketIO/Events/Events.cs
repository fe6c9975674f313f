namespace BestHTTP.SocketIO.Events
{
    /// <summary>
    /// Called when a socket.io event arrives.
    /// </summary>
    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);

    /// <summary>
    /// Called when an ack packet arrives from the server.
    /// </summary>
    public delegate void SocketIOAckCallback(Socket socket, Packet packet, params object[] args);
}

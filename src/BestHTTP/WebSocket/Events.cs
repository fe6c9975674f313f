using System;
using BestHTTP.WebSocket.Frames;

namespace BestHTTP.WebSocket
{
    /// <summary>
    /// Called when a binary(byte[]) message is received from the server.
    /// </summary>
    public delegate void OnWebSocketBinaryDelegate(WebSocket webSocket, byte[] data);

    /// <summary>
    /// Called when the websocket is closed normally with a handshake.
    /// </summary>
    public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, UInt16 code, string message);    

    /// <summary>
    /// Called when some error occur. All kind of reasons.
    /// </summary>
    public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);

    /// <summary>
    /// Called when some error occur, with a textual description of the reason.
    /// </summary>
    public delegate void OnWebSocketErrorDescriptionDelegate(WebSocket webSocket, string reason);

    /// <summary>
    /// Called when an incomplete frame is received from the server.
    /// </summary>
    public delegate void OnWebSocketIncompleteFrameDelegate(WebSocket webSocket, WebSocketFrameReader frame);

    /// <summary>
    /// Called when a text message is received from the server.
    /// </summary>
    public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);

    /// <summary>
    /// Called when a connection is made to the websocket server.
    /// </summary>
    public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
}

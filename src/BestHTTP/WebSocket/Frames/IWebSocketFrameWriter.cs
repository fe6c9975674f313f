/*
 * Contract for a WebSocket frame: its frame type and its bytes.
 */
using System;

namespace BestHTTP.WebSocket.Frames
{
    public interface IWebSocketFrameWriter
    {
        WebSocketFrameTypes Type { get; }
        byte[] Get();
    }
}

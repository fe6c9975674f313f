// Stand-in for the BestHTTP library: the classes that the unused delegate and interface files under
// src/BestHTTP name (socket.io, server-sent events, WebSocket), declared empty so that those files
// compile. The game uses none of them.
namespace BestHTTP.SocketIO
{
	public class Socket { }

	public class Packet { }
}

namespace BestHTTP.ServerSentEvents
{
	public class EventSource { }

	public class Message { }
}

namespace BestHTTP.WebSocket
{
	public class WebSocket { }
}

namespace BestHTTP.WebSocket.Frames
{
	public class WebSocketFrameReader { }

	public enum WebSocketFrameTypes { }
}

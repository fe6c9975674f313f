/*
 * Kinds of Socket.IO error, from unknown transport or session to user.
 */
namespace BestHTTP.SocketIO
{
    public enum SocketIOErrors
    {
        UnknownTransport,
        UnknownSid,
        BadHandshakeMethod,
        BadRequest,
        Internal,
        User
    }
}

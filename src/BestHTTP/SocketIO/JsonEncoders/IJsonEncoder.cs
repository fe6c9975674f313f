using System.Collections.Generic;

namespace BestHTTP.SocketIO.JsonEncoders
{
    /// <summary>
    /// SocketIO client can use implementations of this interface to register alternate
    /// methods of JSON encoding and decoding arguments in messages.
    /// </summary>
    public interface IJsonEncoder
    {
        /// <summary>
        /// Decodes a JSON string into a dynamic object
        /// </summary>
        /// <param name="json">The JSON encoded string</param>
        /// <returns>The decoded object, in the form of a List of objects</returns>
        List<object> Decode(string json);

        /// <summary>
        /// Encodes an object as JSON
        /// </summary>
        /// <param name="obj">The object to encode, which must be in the “array” format: a List of object parameters</param>
        string Encode(List<object> obj);
    }
}

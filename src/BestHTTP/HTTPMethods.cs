namespace BestHTTP
{
    /// <summary>
    /// Supported HTTP methods.
    /// </summary>
    public enum HTTPMethods : byte
    {
        /// <summary>
        /// Byte-backed; Get is 0 and therefore the default.
        /// </summary>
        Get,
        Head,
        Post,
        Put,
        Delete,
        Patch
    }
}

namespace BestHTTP
{
    /// <summary>
    /// Describe an interface for all protocol handling object.
    /// </summary>
    public interface IProtocol
    {
        /// <summary>
        /// Is the protocol closed/finished? All cleanup must be done when this property is true.
        /// </summary>
        bool IsClosed { get; }

        /// <summary>
        /// This function will be called every frame. Event callbacks and frame handling must be done here.
        /// </summary>
        void HandleEvents();
    }
}

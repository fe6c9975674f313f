using System;

namespace BestHTTP.Extensions
{
    /// <summary>
    /// If a class implement this interface, while it's instance is in the HeartbeatManager, the OnHeartbeatUpdate will be called every frame.
    /// </summary>
    public interface IHeartbeat
    {
        /// <summary>
        /// Called every frame; dif arrives as a TimeSpan.
        /// </summary>
        void OnHeartbeatUpdate(TimeSpan dif);
    }
}

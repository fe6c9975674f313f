using System;

namespace BestHTTP.Statistics
{
    /// <summary>
    /// Enumaration values to specify which statistics to query.
    /// </summary>
    [Flags]
    public enum StatisticsQueryFlags : byte
    {
        /// <summary>
        /// Includes the HostStatistics in the result.
        /// </summary>
        Connections = 1,

        /// <summary>
        /// Includes the CacheStatistics in the result.
        /// </summary>
        Cache = 2,

        /// <summary>
        /// Includes the CookieStatistics in the result.
        /// </summary>
        Cookies = 4,

        /// <summary>
        /// 0xFF sets every bit of the byte, so it also covers any flag beyond Cookies.
        /// </summary>
        All = 0xFF
    }
}

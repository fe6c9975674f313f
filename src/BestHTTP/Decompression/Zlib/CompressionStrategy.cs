namespace BestHTTP.Decompression.Zlib
{
    /// <summary>
    /// An enum to specify the predominant compression strategy.
    /// </summary>
    /// <remarks>
    /// These constants are used in <see cref="ZlibCodec.DeflateInit(CompressionLevel, CompressionStrategy)"/> 
    /// </remarks>
    public enum CompressionStrategy
    {
        /// <summary>
        /// Use this strategy when compressing data that is not as easily compressable, either because it has already
        /// been compressed, is inherently random (for example, highly-random bitmap files) or is static and particularly
        /// pathologically insusceptible to compression techniques typically used for compressing non-random data. 
        /// </summary>
        Default = 0x0,

        /// <summary>
        /// Use this strategy for compression to limit the effect of highly aperiodic variations from otherwise
        /// compressable data. That is, when the data would be considered compressable, but there is a sporatic value
        /// that changes. 
        /// </summary>
        Filtered = 0x1,

        /// <summary>
        /// Use this strategy to disable certain filters when <em>huffman encoding</em> compression. 
        /// </summary>
        HuffmanOnly = 0x2
    }
}

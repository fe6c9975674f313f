/*
 * Internal choice among three deflate flavors: Store, Fast and Slow.
 */
namespace BestHTTP.Decompression.Zlib
{
    enum DeflateFlavor
    {
        Store,
        Fast,
        Slow
    }
}

namespace BestHTTP.Decompression.Zlib
{
    // compile-time options
    // ((((windowBits)>> 4)&0xF)+8)
    internal enum ZlibStreamFlavor { ZLIB = 1950, DEFLATE = 1951, GZIP = 1952 }
}

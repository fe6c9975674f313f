namespace BestHTTP.Decompression.Zlib
{
    /// <summary>
    /// NeedMore is 0, so an unset state reads as NeedMore.
    /// </summary>
    enum BlockState
    {
        // Do not get confused with these constants and the same friendled named ones in the DeflateStream class!
        NeedMore, // block not completed, need more input or more output
        BlockDone, // block flush performed
        FinishStarted, // finish started, need only more output at next deflate
        FinishDone, // finish done, accept no more input or output
    }
}

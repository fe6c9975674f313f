namespace BestHTTP.Logger
{
    /// <summary>
    /// Log levels
    /// </summary>
    public enum Loglevels
    {
        /// <summary>
        /// Numbered 0 to 5 in order, so All is the default.
        /// </summary>
        All,
        Information,
        Warning,
        Error,
        Exception,
        None
    }
}

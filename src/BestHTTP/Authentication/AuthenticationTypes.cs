namespace BestHTTP.Authentication
{
    /// <summary>
    /// Defines Authenticate types.
    /// </summary>
    public enum AuthenticationTypes
    {
        /// <summary>
        /// It's not a valid value. It's used to represent error when returned by the AuthenticationFactory.GetAuthenticationFor() function.
        /// </summary>
        Unknown,

        /// <summary>
        /// Used when we encounter with a 'Basic' authenticate header.
        /// </summary>
        Basic,

        /// <summary>
        /// Used when we encounter with a 'Digest' authenticate header.
        /// </summary>
        Digest
    }
}

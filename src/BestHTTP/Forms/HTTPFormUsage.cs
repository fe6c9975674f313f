namespace BestHTTP.Forms
{
    /// <summary>
    /// Specify the form that should be used to send fields and/or fileds to the server.
    /// </summary>
    public enum HTTPFormUsage
    {
        /// <summary>
        /// If there are any fields/files added, the BestHTTP.Forms.MultipartFormDataForm will be used to send fields and files(BestHTTP.Forms.UnityForm for Unity hosts), else the library will try to use any of the available form.
        /// </summary>
        Automatic,

        /// <summary>
        /// Always send the fields using BestHTTP.Forms.UrlEncodedForm. If there are any files to send, the library will add the filenames in their own fields.
        /// </summary>
        UrlEncoded,

        /// <summary>
        /// Always sends the fields using BestHTTP.Forms.MultipartFormDataForm (or the advanced, platform independent BestHTTP.Forms.UnityForm on Unity hosts).
        /// </summary>
        Multipart,

        /// <summary>
        /// Implicit values run 0 to 3, so Automatic is the default. Inserting a member renumbers
        /// every member after it.
        /// </summary>
        Unity
    }
}

namespace Facebook.Unity
{
    /// <summary>
    /// Called with the result of a Facebook call.
    /// </summary>
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>
    /// Called when the Unity view is hidden or shown again.
    /// </summary>
    public delegate void HideUnityDelegate(bool isUnityShown);

    /// <summary>
    /// Called when the initialization is finished.
    /// </summary>
    public delegate void InitDelegate();
}

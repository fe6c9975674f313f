namespace BestHTTP.ServerSentEvents
{
    /// <summary>
    /// A general event, that has no additional parameter.
    /// </summary>
    public delegate void OnGeneralEventDelegate(EventSource eventSource);

    /// <summary>
    /// A general event also with a string parameter
    /// </summary>
    public delegate void OnErrorDelegate(EventSource eventSource, string error);

    /// <summary>
    /// The OnMessage, OnOpen, OnOpen and OnClose are called with a 'message' parameter that contains information about the event's origin. There are no additional parameters.
    /// </summary>
    public delegate void OnEventDelegate(EventSource eventSource, Message message);

    /// <summary>
    /// Called when the protocol is negotiated and switched to the event source format. This is the same as OnOpen.
    /// </summary>
    public delegate void OnMessageDelegate(EventSource eventSource, Message message);

    /// <summary>
    /// Returning with 'true' the EventSource will retry to connect, false cancels retrying. 
    /// </summary>
    public delegate bool OnRetryDelegate(EventSource eventSource);

    /// <summary>
    /// Called when the EventSource switches to another state.
    /// </summary>
    public delegate void OnStateChangedDelegate(EventSource eventSource, States oldState, States newState);
}

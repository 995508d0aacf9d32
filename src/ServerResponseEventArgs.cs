/// <summary>
/// Carries the event name and URLVariables data that FireServerResponse passes to response
/// handlers.
/// </summary>
public class ServerResponseEventArgs : System.EventArgs
{
    public string eventName;
    public URLVariables data;

    public ServerResponseEventArgs(string inEventName, URLVariables inData)
    {
        eventName = inEventName;
        data = inData;
    }
}

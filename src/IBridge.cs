namespace Tordero.Revit.Shared
{
    /// <summary>
    /// Channel used by a plugin to talk to its own web UI. Decouples the
    /// plugin from WebView2 so plugins don't reference the WebView control
    /// directly.
    /// </summary>
    public interface IBridge
    {
        /// <summary>Push an event into the web layer (delivered by BridgeChannel as receive(eventName, data)).</summary>
        void Push(string eventName, object data);
    }
}

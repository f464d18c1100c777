using System;
using Newtonsoft.Json.Linq;

namespace Tordero.Revit.Shared
{
    /// <summary>
    /// Contract every plugin implements.
    /// The shared BridgeWindow loads the plugin's web UI (dev-server or production URL)
    /// and passes incoming messages to OnMessage. Plugins call the web layer back
    /// through Bridge.Push(event, data).
    /// </summary>
    public interface IRevitPlugin : IDisposable
    {
        /// <summary>Called once when the WebView2 is ready and before the page loads.</summary>
        void Initialize(IPluginContext ctx);

        /// <summary>Called after the HTML/JS has finished loading in the WebView2.</summary>
        void OnDialogOpened();

        /// <summary>Called when the WebView2 window is closed by the user.</summary>
        void OnDialogClosed();

        /// <summary>
        /// Messages arriving from the web layer. `action` is the verb sent
        /// by the frontend; `data` is the JSON payload.
        /// Dispatch is NOT on the Revit API thread — use ctx.RunInRevit for API calls.
        /// </summary>
        void OnMessage(string action, JToken data);
    }
}

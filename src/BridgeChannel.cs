/*
 * Sends plugin events into the web page hosted by a WebView2. It builds a JavaScript call to
 * receive(eventName, payload) on a window global and runs that script on the control's UI thread.
 * Payloads are serialized with camel-case property names.
 */
using System;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Tordero.Revit.Shared
{
    /// <summary>
    /// Plugin-facing bridge: Push events into the JS frontend. The actual
    /// incoming-message dispatch is handled by BridgeWindow which forwards
    /// into IRevitPlugin.OnMessage.
    /// </summary>
    public sealed class BridgeChannel : IBridge
    {
        private readonly WebView2 _webView;
        private readonly System.Windows.Threading.Dispatcher _dispatcher;
        private readonly string _jsGlobal;

        public BridgeChannel(WebView2 webView, string jsGlobal)
        {
            _webView = webView;
            _dispatcher = webView.Dispatcher;
            _jsGlobal = string.IsNullOrEmpty(jsGlobal) ? "TorderoApp" : jsGlobal;
        }

        public void Push(string eventName, object data)
        {
            string payload = data == null
                ? "null"
                : JsonConvert.SerializeObject(data, JsonSettings);
            // Serializing the event name as JSON turns it into a quoted, escaped JavaScript string
            // literal, so quotes or backslashes in the name cannot break the script.
            string evtJson = JsonConvert.SerializeObject(eventName);
            // The && guard skips the call when the page has not defined the global, for example
            // while it is still loading.
            string script = $"window.{_jsGlobal} && window.{_jsGlobal}.receive({evtJson}, {payload})";

            // When Push is called off the UI thread, BeginInvoke queues the script and returns at
            // once, so Push never waits for delivery.
            if (_dispatcher.CheckAccess())
                Fire(script);
            else
                _dispatcher.BeginInvoke(new Action(() => Fire(script)));
        }

        private void Fire(string script)
        {
            // Nothing happens before CoreWebView2 is initialized, and the returned task is not
            // awaited, so errors raised by the script itself are never seen here.
            try { _webView.CoreWebView2?.ExecuteScriptAsync(script); }
            catch { /* page may be navigating off; ignore */ }
        }

        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
        };
    }
}

/*
 * A WPF dialog that hosts one plugin's web UI. On load it creates a WebView2 environment with a
 * per-plugin data folder, subscribes to web messages, calls the plugin's Initialize, chooses the
 * dev or production URL and navigates. After the first completed navigation it calls
 * OnDialogOpened. Incoming messages are parsed as {action, data} and handed to the plugin, and
 * failures are pushed back as an "error" event. Closing the window notifies the plugin, then
 * disposes the plugin, the context and the control, in that order.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.UI;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json.Linq;

namespace Tordero.Revit.Shared
{
    /// <summary>
    /// Dialog hosting a WebView2. Loads either the dev server
    /// (if reachable) or the manifest's production URL. Wires up CoreWebView2
    /// ↔ IRevitPlugin so the plugin doesn't have to know anything about WebView2.
    /// </summary>
    public sealed class BridgeWindow : Window
    {
        private readonly WebView2 _webView;
        private readonly PluginManifest _manifest;
        private readonly IRevitPlugin _plugin;
        private readonly PluginContext _context;
        private readonly BridgeChannel _bridge;
        /// <summary>
        /// Set on the first completed navigation so OnDialogOpened runs once per window.
        /// </summary>
        private bool _ready;

        public BridgeWindow(UIApplication uiApp, IRevitPlugin plugin, PluginManifest manifest)
        {
            _plugin = plugin;
            _manifest = manifest;

            Title = string.IsNullOrEmpty(manifest.Name) ? manifest.Id : manifest.Name;
            Width = manifest.DialogWidth;
            Height = manifest.DialogHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;

            _webView = new WebView2();
            Content = _webView;

            _bridge = new BridgeChannel(_webView, manifest.JsGlobal);
            // The minimize and restore delegates marshal onto the window's dispatcher, so plugins
            // can call them from any thread, including inside RunInRevit work.
            _context = new PluginContext(
                uiApp,
                _bridge,
                minimize: () => Dispatcher.BeginInvoke(new Action(() => { WindowState = WindowState.Minimized; })),
                restore: () => Dispatcher.BeginInvoke(new Action(() =>
                {
                    WindowState = WindowState.Normal;
                    Activate();
                })));

            Loaded += OnLoaded;
            Closed += OnClosed;
            PreviewKeyDown += OnPreviewKeyDown;
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each manifest Id gets its own folder under LocalApplicationData, so plugins do
                // not share browser profile data.
                var userDataDir = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "Ixnolor", "WebViewData", _manifest.Id);

                var env = await CoreWebView2Environment.CreateAsync(userDataFolder: userDataDir);
                await _webView.EnsureCoreWebView2Async(env);

                var core = _webView.CoreWebView2;
                // Subscribing before Initialize and navigation means no message from the page can
                // arrive without a handler.
                core.WebMessageReceived += OnMessage;

                _plugin.Initialize(_context);

                string url = await ResolveStartupUrlAsync();
                core.Navigate(url);

                // The handler is attached right after Navigate on the UI thread. It does not check
                // e.IsSuccess, so a failed load still triggers OnDialogOpened.
                _webView.NavigationCompleted += OnNavigationCompletedOnce;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this,
                    "Failed to load plugin UI:\n\n" + ex,
                    _manifest.Name,
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void OnNavigationCompletedOnce(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            _webView.NavigationCompleted -= OnNavigationCompletedOnce;
            if (_ready) return;
            _ready = true;
            try { _plugin.OnDialogOpened(); } catch { /* ignore */ }
        }

        private async Task<string> ResolveStartupUrlAsync()
        {
            string locale = CultureInfo.CurrentUICulture.Name;
            // The dev URL is used only when it is set and answers the probe; otherwise ProdUrl is
            // used.
            bool useDev = !string.IsNullOrEmpty(_manifest.DevUrl) && await IsDevServerUpAsync(_manifest.DevUrl);

            // Query params let the web app know which language to use.
            // `t` is a cache-buster: a unique URL on every load keeps
            // WebView2 from serving a previously cached page.
            if (useDev)
            {
                // With DevUrl ending in "/" and UI culture "de-DE", the result is DevUrl without
                // the slash + "/?lang=de-DE&t=" + current UTC ticks.
                return _manifest.DevUrl.TrimEnd('/') + "/?lang=" + Uri.EscapeDataString(locale) +
                       "&t=" + DateTime.UtcNow.Ticks;
            }

            return _manifest.ProdUrl.TrimEnd('/') + "/?lang=" + Uri.EscapeDataString(locale) +
                   "&t=" + DateTime.UtcNow.Ticks;
        }

        private static async Task<bool> IsDevServerUpAsync(string url)
        {
            try
            {
                using var http = new HttpClient { Timeout = TimeSpan.FromMilliseconds(800) };
                using var res = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                // Any status below 500 counts as up, so a 404 still selects the dev server.
                // Timeouts and refused connections throw and yield false.
                return res.StatusCode < System.Net.HttpStatusCode.InternalServerError;
            }
            catch
            {
                return false;
            }
        }

        private void OnMessage(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            // Frontend sends {action, data}; messages without an action are ignored.
            try
            {
                // A page that posts a plain string produces a JSON string here, so JObject.Parse
                // throws and an error event is pushed.
                var jObj = JObject.Parse(e.WebMessageAsJson);
                var action = (string)jObj["action"];
                if (string.IsNullOrEmpty(action)) return;
                // A missing "data" becomes a JSON null token, so the plugin never receives a C#
                // null.
                var data = jObj["data"] ?? JValue.CreateNull();
                _plugin.OnMessage(action, data);
            }
            catch (Exception ex)
            {
                // Exceptions thrown inside the plugin's OnMessage also land here and are reported
                // with the same "bridge parse error" prefix.
                _bridge.Push("error", "bridge parse error: " + ex.Message);
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F5 reloads the page.
            if (e.Key == Key.F5)
            {
                // After a reload, the navigation handler is already detached and _ready is true,
                // so OnDialogOpened is not called again.
                _webView.CoreWebView2?.Reload();
                e.Handled = true;
            }
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // Each step has its own try, so a throwing plugin cannot stop the context's external
            // event or the WebView2 from being disposed.
            try { _plugin.OnDialogClosed(); } catch { }
            try { _plugin.Dispose(); } catch { }
            try { _context.Dispose(); } catch { }
            try { _webView.Dispose(); } catch { }
        }
    }
}

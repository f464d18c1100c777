using System.IO;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tordero.Revit.Shared;

namespace Tordero.Revit.Examples
{
    /// <summary>
    /// Example plugin: sends every "echo" message's data back to its page, after a pass through
    /// Revit's API thread.
    /// </summary>
    public sealed class EchoPlugin : IRevitPlugin
    {
        private IPluginContext _ctx;

        /// <summary>
        /// What a plugin's Revit command does with commandData.Application: reads the manifest
        /// file and shows the plugin's dialog.
        /// </summary>
        public static void Open(UIApplication uiApp, string manifestPath)
        {
            var manifest = JsonConvert.DeserializeObject<PluginManifest>(File.ReadAllText(manifestPath));
            new BridgeWindow(uiApp, new EchoPlugin(), manifest).Show();
        }

        public void Initialize(IPluginContext ctx) => _ctx = ctx;

        public void OnMessage(string action, JToken data)
        {
            if (action == "echo")
                _ctx.RunInRevit(app => _ctx.Bridge.Push("echo", data));
        }

        public void OnDialogOpened() { }
        public void OnDialogClosed() { }
        public void Dispose() { }
    }
}

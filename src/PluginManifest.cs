using Newtonsoft.Json;

namespace Tordero.Revit.Shared
{
    /// <summary>
    /// Describes one plugin entry, deserialized from a manifest JSON file.
    /// </summary>
    public sealed class PluginManifest
    {
        [JsonProperty("id")]            public string Id { get; set; } = "";
        [JsonProperty("name")]          public string Name { get; set; } = "";
        [JsonProperty("description")]   public string Description { get; set; } = "";
        [JsonProperty("assembly")]      public string Assembly { get; set; } = "";
        [JsonProperty("entryPoint")]    public string EntryPoint { get; set; } = "";
        /// <summary>
        /// An empty JsGlobal makes BridgeChannel fall back to "TorderoApp", so the page must
        /// define that global.
        /// </summary>
        [JsonProperty("jsGlobal")]      public string JsGlobal { get; set; } = "";

        // Resolution priority for the dialog URL: DevUrl (if reachable) > ProdUrl.
        [JsonProperty("devUrl")]        public string DevUrl { get; set; } = "";
        [JsonProperty("prodUrl")]       public string ProdUrl { get; set; } = "";
        /// <summary>
        /// Sizes are WPF device-independent units passed straight to the window, with no bounds
        /// check.
        /// </summary>
        [JsonProperty("dialogWidth")]   public int DialogWidth { get; set; } = 800;
        [JsonProperty("dialogHeight")]  public int DialogHeight { get; set; } = 600;
        [JsonProperty("largeIcon")]     public string LargeIcon { get; set; } = "";
        [JsonProperty("smallIcon")]     public string SmallIcon { get; set; } = "";
    }
}

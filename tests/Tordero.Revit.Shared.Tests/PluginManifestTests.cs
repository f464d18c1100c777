/*
 * Checks how Json.NET fills PluginManifest. Each camelCase manifest key lands in its PascalCase
 * property. A manifest holding only an id keeps its defaults for every other property.
 */
using Newtonsoft.Json;
using Xunit;

namespace Tordero.Revit.Shared.Tests
{
    public class PluginManifestTests
    {
        [Fact]
        public void ReadsEveryKeyIntoItsProperty()
        {
            // Every key has a distinct value, so a property read from the wrong key fails its own
            // assertion.
            const string json = @"{
                ""id"": ""echo"", ""name"": ""Echo"", ""description"": ""Echoes messages"",
                ""assembly"": ""Echo.dll"", ""entryPoint"": ""Echo.EchoPlugin"", ""jsGlobal"": ""EchoApp"",
                ""devUrl"": ""http://localhost:5173"", ""prodUrl"": ""https://echo.example/app"",
                ""dialogWidth"": 1024, ""dialogHeight"": 768, ""largeIcon"": ""echo32.png"", ""smallIcon"": ""echo16.png""
            }";

            var manifest = JsonConvert.DeserializeObject<PluginManifest>(json);

            Assert.Equal("echo", manifest.Id);
            Assert.Equal("Echo", manifest.Name);
            Assert.Equal("Echoes messages", manifest.Description);
            Assert.Equal("Echo.dll", manifest.Assembly);
            Assert.Equal("Echo.EchoPlugin", manifest.EntryPoint);
            Assert.Equal("EchoApp", manifest.JsGlobal);
            Assert.Equal("http://localhost:5173", manifest.DevUrl);
            Assert.Equal("https://echo.example/app", manifest.ProdUrl);
            Assert.Equal(1024, manifest.DialogWidth);
            Assert.Equal(768, manifest.DialogHeight);
            Assert.Equal("echo32.png", manifest.LargeIcon);
            Assert.Equal("echo16.png", manifest.SmallIcon);
        }

        [Fact]
        public void KeepsDefaultsForMissingKeys()
        {
            // With only id given, the dialog size falls back to 800 by 600. Each string property
            // falls back to empty, not null.
            var manifest = JsonConvert.DeserializeObject<PluginManifest>(@"{ ""id"": ""echo"" }");

            Assert.Equal("echo", manifest.Id);
            Assert.Equal(800, manifest.DialogWidth);
            Assert.Equal(600, manifest.DialogHeight);
            // Assert.All applies the empty-string check to all nine string properties and reports
            // any one that is null or filled.
            Assert.All(
                new[] { manifest.Name, manifest.Description, manifest.Assembly, manifest.EntryPoint, manifest.JsGlobal,
                        manifest.DevUrl, manifest.ProdUrl, manifest.LargeIcon, manifest.SmallIcon },
                value => Assert.Equal("", value));
        }
    }
}

// Stand-in for the Melvotro catalog server, which can't be had here: it answers the app's catalog
// request from catalog.json, and serves the icons and downloads that the data names from wwwroot.
using System.Text.Json.Nodes;

var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
builder.WebHost.UseUrls("http://localhost:5202");
var app = builder.Build();
var catalog = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "catalog.json")))!.AsArray();

app.UseStaticFiles(new StaticFileOptions { ServeUnknownFileTypes = true });
app.MapGet("/api/v1/bramefen/apps", (string? platform) => new JsonObject
{
    ["success"] = true,
    ["platform"] = platform,
    ["message"] = null,
    ["apps"] = new JsonArray(catalog
        .Where(entry => string.Equals((string?)entry!["platform"], platform, StringComparison.OrdinalIgnoreCase))
        .OrderBy(entry => (int)entry!["order"]!)
        .Select(entry => entry!.DeepClone())
        .ToArray()),
});

app.Run();

/*
 * The snapshot handed to the web layer. It holds the platform and device strings, the API address
 * in use, whether the catalog call succeeded, the app list and any detected installed app. The
 * attributes fix the camelCase JSON names that script reads.
 */
using System.Text.Json.Serialization;

namespace BrameFen.Models;

public class NativeBridgeInitData
{
    /// <summary>
    /// Keeps "android" only when the initializer never assigns Platform; the bridge sets it on
    /// every path.
    /// </summary>
    [JsonPropertyName("platform")]
    public string Platform { get; set; } = "android";

    [JsonPropertyName("osDisplay")]
    public string OsDisplay { get; set; } = string.Empty;

    [JsonPropertyName("deviceModel")]
    public string DeviceModel { get; set; } = string.Empty;

    [JsonPropertyName("apiUrl")]
    public string ApiUrl { get; set; } = string.Empty;

    [JsonPropertyName("isApiOnline")]
    public bool IsApiOnline { get; set; }

    [JsonPropertyName("apiErrorMessage")]
    public string? ApiErrorMessage { get; set; }

    [JsonPropertyName("apps")]
    public List<BrameFenAppDto> Apps { get; set; } = new();

    [JsonPropertyName("installedApp")]
    public InstalledAppInfo? InstalledApp { get; set; }
}

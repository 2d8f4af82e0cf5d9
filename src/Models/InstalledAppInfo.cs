/*
 * Holds what the device reports about one installed app, in the same camelCase JSON style as the
 * catalog entries. Only InstallLocation may be null.
 */
using System.Text.Json.Serialization;

namespace BrameFen.Models;

/// <summary>
/// A Melvotro app found installed on the device.
/// </summary>
public class InstalledAppInfo
{
    [JsonPropertyName("packageName")]
    public string PackageName { get; set; } = string.Empty;

    [JsonPropertyName("versionName")]
    public string VersionName { get; set; } = string.Empty;

    [JsonPropertyName("versionCode")]
    public int VersionCode { get; set; }

    [JsonPropertyName("appName")]
    public string AppName { get; set; } = string.Empty;

    [JsonPropertyName("installLocation")]
    public string? InstallLocation { get; set; }
}

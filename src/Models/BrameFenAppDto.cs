/*
 * Carries one catalog entry between JSON and C#. Each property is bound to a fixed camelCase JSON
 * name, so a C# property can be renamed freely, but changing an attribute string stops that field
 * from being read from the server's answer. Required strings default to empty and optional ones
 * are nullable.
 */
using System.Text.Json.Serialization;

namespace BrameFen.Models;

/// <summary>
/// One app of the catalog, as the catalog server sends it and the web interface reads it.
/// </summary>
public class BrameFenAppDto
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("subtitle")]
    public string Subtitle { get; set; } = string.Empty;

    [JsonPropertyName("description")]
    public string Description { get; set; } = string.Empty;

    [JsonPropertyName("platform")]
    public string Platform { get; set; } = string.Empty;

    [JsonPropertyName("packageName")]
    public string PackageName { get; set; } = string.Empty;

    /// <summary>
    /// May be relative. The catalog tests expect a /uploads/ path to be made absolute on the server
    /// that answered, and an /assets/images/ path to become a local file named after Id, as b.jpg
    /// for Id b.
    /// </summary>
    [JsonPropertyName("iconSrc")]
    public string? IconSrc { get; set; }

    [JsonPropertyName("color")]
    public string? Color { get; set; }

    /// <summary>
    /// The catalog stub sorts entries by this value before sending them.
    /// </summary>
    [JsonPropertyName("order")]
    public int Order { get; set; }

    [JsonPropertyName("latestVersion")]
    public string? LatestVersion { get; set; }

    [JsonPropertyName("latestVersionCode")]
    public int LatestVersionCode { get; set; }

    [JsonPropertyName("fileSizeMb")]
    public double FileSizeMb { get; set; }

    [JsonPropertyName("fileName")]
    public string? FileName { get; set; }

    [JsonPropertyName("downloadUrl")]
    public string? DownloadUrl { get; set; }

    [JsonPropertyName("hasPublishedRelease")]
    public bool HasPublishedRelease { get; set; }
}

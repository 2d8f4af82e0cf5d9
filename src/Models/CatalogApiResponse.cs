using System.Text.Json.Serialization;

namespace BrameFen.Models;

/// <summary>
/// The catalog server's answer, or the offline one built when no server answers.
/// </summary>
public class CatalogApiResponse
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("platform")]
    public string Platform { get; set; } = string.Empty;

    [JsonPropertyName("message")]
    public string? Message { get; set; }

    [JsonPropertyName("apps")]
    public List<BrameFenAppDto> Apps { get; set; } = new();
}

// Stand-in for the Windows host's preferences, which Essentials only has on a platform head:
// the values are kept in a JSON file whose path the caller gives.
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Maui.Storage;

namespace BrameFen.Host;

public class FilePreferences : IPreferences
{
    private readonly string _path;
    // Values by shared name (empty for the default one), then by key.
    private readonly Dictionary<string, Dictionary<string, JsonNode?>> _values;

    public FilePreferences(string path)
    {
        _path = path;
        _values = File.Exists(path)
            ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, JsonNode?>>>(File.ReadAllText(path))!
            : new();
    }

    /// <summary>Makes this the store that Essentials' Preferences.Default uses.</summary>
    public void Install()
    {
        typeof(Preferences).GetMethod("SetDefault", BindingFlags.NonPublic | BindingFlags.Static)!
            .Invoke(null, new object[] { this });
    }

    public bool ContainsKey(string key, string? sharedName = null) =>
        _values.TryGetValue(sharedName ?? string.Empty, out var shared) && shared.ContainsKey(key);

    public void Remove(string key, string? sharedName = null)
    {
        if (_values.TryGetValue(sharedName ?? string.Empty, out var shared) && shared.Remove(key))
        {
            Save();
        }
    }

    public void Clear(string? sharedName = null)
    {
        if (_values.Remove(sharedName ?? string.Empty))
        {
            Save();
        }
    }

    public void Set<T>(string key, T value, string? sharedName = null)
    {
        string name = sharedName ?? string.Empty;
        if (!_values.TryGetValue(name, out var shared))
        {
            _values[name] = shared = new();
        }
        shared[key] = JsonSerializer.SerializeToNode(value);
        Save();
    }

    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        return _values.TryGetValue(sharedName ?? string.Empty, out var shared) && shared.TryGetValue(key, out var value) && value != null
            ? value.Deserialize<T>()!
            : defaultValue;
    }

    private void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path))!);
        File.WriteAllText(_path, JsonSerializer.Serialize(_values));
    }
}

/*
 * Defines what the bridge depends on: catalog access with device and API-address properties, and
 * detection of which listed package, if any, is installed.
 */
using BrameFen.Models;

namespace BrameFen.Services;

public interface IMelvotroCatalogApiService
{
    string CurrentPlatform { get; }
    string OsDisplayName { get; }
    string DeviceModelName { get; }
    string CurrentApiBaseUrl { get; set; }

    Task<CatalogApiResponse> GetCatalogAsync(string? platform = null);
}

public interface IDeviceAppDetector
{
    Task<InstalledAppInfo?> DetectInstalledMelvotroAppAsync(IEnumerable<string> packageNames);
}

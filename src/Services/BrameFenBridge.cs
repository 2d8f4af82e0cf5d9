/*
 * Gives script the catalog and the device details. Each load asks the catalog service for one
 * platform's apps, then passes their distinct package names to the installed-app detector. It
 * packs both results, the device strings and the current API address into one
 * NativeBridgeInitData. InitializeAsync uses the device's own platform, and the JSInvokable
 * methods let script refresh, query the platform or change the API address. The class keeps no
 * state beyond its two injected services.
 */
using Microsoft.JSInterop;
using BrameFen.Models;

namespace BrameFen.Services;

public class BrameFenBridge
{
    private readonly IMelvotroCatalogApiService _apiService;
    private readonly IDeviceAppDetector _appDetector;

    public BrameFenBridge(
        IMelvotroCatalogApiService apiService,
        IDeviceAppDetector appDetector)
    {
        _apiService = apiService;
        _appDetector = appDetector;
    }

    /// <summary>
    /// This is not JSInvokable, so .NET code calls it. It relies on GetCatalogAsync returning a
    /// non-null Apps list, which both of the service's return paths provide.
    /// </summary>
    public async Task<NativeBridgeInitData> InitializeAsync()
    {
        string platform = _apiService.CurrentPlatform;
        var apiRes = await _apiService.GetCatalogAsync(platform);

        // Distinct stops a package name shared by several entries from reaching the detector more
        // than once.
        var packages = apiRes.Apps.Select(a => a.PackageName).Distinct();
        var installed = await _appDetector.DetectInstalledMelvotroAppAsync(packages);

        return new NativeBridgeInitData
        {
            Platform = platform,
            OsDisplay = _apiService.OsDisplayName,
            DeviceModel = _apiService.DeviceModelName,
            ApiUrl = _apiService.CurrentApiBaseUrl,
            IsApiOnline = apiRes.Success,
            ApiErrorMessage = apiRes.Success ? null : apiRes.Message,
            Apps = apiRes.Apps,
            InstalledApp = installed
        };
    }

    /// <summary>
    /// Script reaches this through a .NET object reference. A null or blank platform falls back to
    /// the device platform.
    /// </summary>
    [JSInvokable]
    public async Task<NativeBridgeInitData> RefreshCatalogAsync(string? platform = null)
    {
        // The service trims and lowercases the platform for the request, but Platform in the
        // result keeps the caller's text. " IOS " fetches "ios" yet reports " IOS ".
        string targetPlatform = !string.IsNullOrWhiteSpace(platform) ? platform : _apiService.CurrentPlatform;
        var apiRes = await _apiService.GetCatalogAsync(targetPlatform);

        var packages = apiRes.Apps.Select(a => a.PackageName).Distinct();
        var installed = await _appDetector.DetectInstalledMelvotroAppAsync(packages);

        return new NativeBridgeInitData
        {
            Platform = targetPlatform,
            OsDisplay = _apiService.OsDisplayName,
            DeviceModel = _apiService.DeviceModelName,
            ApiUrl = _apiService.CurrentApiBaseUrl,
            IsApiOnline = apiRes.Success,
            ApiErrorMessage = apiRes.Success ? null : apiRes.Message,
            Apps = apiRes.Apps,
            InstalledApp = installed
        };
    }

    [JSInvokable]
    public Task<string> GetCurrentPlatformAsync()
    {
        return Task.FromResult(_apiService.CurrentPlatform);
    }

    /// <summary>
    /// The setter can silently drop the value (blank, legacy domain, or localhost on Android). A
    /// later successful fetch also overwrites it with whichever address answered.
    /// </summary>
    [JSInvokable]
    public void SetApiBaseUrl(string url)
    {
        _apiService.CurrentApiBaseUrl = url;
    }
}

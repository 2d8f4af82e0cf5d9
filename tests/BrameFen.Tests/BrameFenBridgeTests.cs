using BrameFen.Host;
using BrameFen.Models;
using Microsoft.Maui.Devices;

namespace BrameFen.Tests;

public class BrameFenBridgeTests
{
    [Fact]
    public async Task InitializeAsync_FillsTheInitDataFromTheService()
    {
        // Only port 5202 answers, and it answers with a single app. Every other address is
        // refused.
        var network = new FakeNetwork(uri => uri.Port == 5202 ? FakeNetwork.Catalog(new BrameFenAppDto { Id = "a", PackageName = "melvotro-a.windows" }) : null);
        var device = new HostDeviceInfo { Manufacturer = "Contoso", Model = "Surface", Version = new Version(10, 0, 19045) };
        var bridge = TestDevice.Bridge(TestDevice.Start(network, device));

        NativeBridgeInitData data = await bridge.InitializeAsync();

        Assert.Equal("windows", data.Platform);
        // OsDisplay joins the platform name to the device version. DeviceModel joins manufacturer
        // and model with a space.
        Assert.Equal("Windows 10.0.19045", data.OsDisplay);
        Assert.Equal("Contoso Surface", data.DeviceModel);
        Assert.Equal("http://localhost:5202", data.ApiUrl);
        Assert.True(data.IsApiOnline);
        Assert.Null(data.ApiErrorMessage);
        Assert.Equal("a", Assert.Single(data.Apps).Id);
    }

    [Fact]
    public async Task RefreshCatalogAsync_ReportsThePlatformAsGiven_ButAsksInLowerCase()
    {
        var network = new FakeNetwork(_ => null);
        var bridge = TestDevice.Bridge(TestDevice.Start(network));

        NativeBridgeInitData data = await bridge.RefreshCatalogAsync("IOS");

        // The platform is echoed exactly as given, while every request asks for it in lower case.
        // With all addresses refused, the offline iOS catalog comes back with the refusal text.
        Assert.Equal("IOS", data.Platform);
        Assert.All(network.Requests, u => Assert.EndsWith("platform=ios", u.Query));
        Assert.False(data.IsApiOnline);
        Assert.Contains("Connection refused", data.ApiErrorMessage);
        Assert.All(data.Apps, a => Assert.EndsWith(".ipa", a.FileName));
    }

    [Fact]
    public void SetApiBaseUrl_SavesATrimmedAddress_AndKeepsItForEmptyOrLegacyValues()
    {
        var service = TestDevice.Start(new FakeNetwork(_ => null));
        var bridge = TestDevice.Bridge(service);

        bridge.SetApiBaseUrl("  http://catalog.local:8080/ ");
        Assert.Equal("http://catalog.local:8080", service.CurrentApiBaseUrl);

        // A blank value and this https address are both ignored, so the address saved before
        // stays.
        bridge.SetApiBaseUrl(" ");
        bridge.SetApiBaseUrl("https://legacy-catalog.example");
        Assert.Equal("http://catalog.local:8080", service.CurrentApiBaseUrl);
    }

    [Fact]
    public void SetApiBaseUrl_OnAnAndroidDevice_RefusesLocalhost()
    {
        var service = TestDevice.Start(new FakeNetwork(_ => null), new HostDeviceInfo { Platform = DevicePlatform.Android });
        var bridge = TestDevice.Bridge(service);

        bridge.SetApiBaseUrl("http://localhost:5202");

        // Localhost is refused on Android, so the address stays at the default.
        Assert.Equal("https://catalog.example", service.CurrentApiBaseUrl);
    }
}

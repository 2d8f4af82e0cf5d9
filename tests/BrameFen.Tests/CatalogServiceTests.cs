/*
 * Tests how the catalog service picks a server and what it gives when none works. Addresses are
 * tried in a fixed order. An answer with no apps falls through to the next address, and the first
 * one with apps is used, saved and tried first on the next call.
 */
using System.Net;
using BrameFen.Models;

namespace BrameFen.Tests;

public class CatalogServiceTests
{
    [Fact]
    public async Task FirstAddressWithApps_Wins_RewritesItsLinks_AndIsTriedFirstNextTime()
    {
        // 7058 is refused, and 5202 answers with an empty catalog, so only catalog.example
        // supplies apps.
        var network = new FakeNetwork(uri => uri.Authority switch
        {
            "localhost:5202" => FakeNetwork.Catalog(),
            "catalog.example" => FakeNetwork.Catalog(
                new BrameFenAppDto { Id = "a", IconSrc = "/uploads/a.png", DownloadUrl = "/downloads/a.exe" },
                new BrameFenAppDto { Id = "b", IconSrc = "/assets/images/old.jpg", DownloadUrl = "https://cdn.example/b.exe" },
                new BrameFenAppDto { Id = "c", IconSrc = "https://cdn.example/c.png" }),
            _ => null,
        });
        var service = TestDevice.Start(network);

        var result = await service.GetCatalogAsync("Windows");

        Assert.True(result.Success);
        Assert.Equal(
            new[] { "https://localhost:7058/", "http://localhost:5202/", "https://catalog.example/" },
            network.Requests.Select(u => u.GetLeftPart(UriPartial.Authority) + "/"));
        Assert.All(network.Requests, u => Assert.Equal("/api/v1/bramefen/apps?platform=windows", u.PathAndQuery));
        // Relative icons become absolute on the answering server, except /assets/images/, which
        // maps to a local file named after the app. Absolute links and a null download are kept.
        Assert.Equal(
            new[] { "https://catalog.example/uploads/a.png", "./assets/images/b.jpg", "https://cdn.example/c.png" },
            result.Apps.Select(a => a.IconSrc));
        Assert.Equal(
            new[] { "https://catalog.example/downloads/a.exe", "https://cdn.example/b.exe", null },
            result.Apps.Select(a => a.DownloadUrl));
        Assert.Equal("https://catalog.example", service.CurrentApiBaseUrl);

        network.Requests.Clear();
        // A different letter case for the platform still goes straight to the saved address.
        await service.GetCatalogAsync("windows");
        Assert.Equal("catalog.example", Assert.Single(network.Requests).Authority);
    }

    [Theory]
    [InlineData("android", ".apk", "com.melvotro.market")]
    [InlineData("windows", ".exe", "melvotro-market.windows")]
    public async Task NoServerAnswers_GivesTheOfflineCatalogForThePlatform(string platform, string extension, string firstPackage)
    {
        // catalog.example answers 503 and the other addresses refuse, so the message carries the
        // HTTP status.
        var network = new FakeNetwork(uri => uri.Host == "catalog.example" ? new HttpResponseMessage(HttpStatusCode.ServiceUnavailable) : null);
        var service = TestDevice.Start(network);

        var result = await service.GetCatalogAsync(platform);

        Assert.False(result.Success);
        Assert.Contains("HTTP 503", result.Message);
        // The offline catalog holds five apps, whose extensions and first package match the
        // requested platform.
        Assert.Equal(5, result.Apps.Count);
        Assert.All(result.Apps, a => Assert.EndsWith(extension, a.FileName));
        Assert.Equal(firstPackage, result.Apps[0].PackageName);
    }
}

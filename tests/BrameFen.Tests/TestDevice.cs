using System.Net;
using System.Net.Http.Json;
using BrameFen.Host;
using BrameFen.Models;
using BrameFen.Services;
using Microsoft.Extensions.Logging.Abstractions;

// The device and preferences are process-wide, so tests that set them run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrameFen.Tests;

/// <summary>
/// Stands in for the network: answers each request from the test's function of its address,
/// and refuses the connection where that function gives no answer.
/// </summary>
public class FakeNetwork : HttpMessageHandler
{
    private readonly Func<Uri, HttpResponseMessage?> _answer;

    public FakeNetwork(Func<Uri, HttpResponseMessage?> answer) => _answer = answer;

    public List<Uri> Requests { get; } = new();

    public static HttpResponseMessage Catalog(params BrameFenAppDto[] apps) =>
        new(HttpStatusCode.OK) { Content = JsonContent.Create(new CatalogApiResponse { Success = true, Apps = apps.ToList() }) };

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        Requests.Add(request.RequestUri!);
        return Task.FromResult(_answer(request.RequestUri!) ?? throw new HttpRequestException("Connection refused"));
    }
}

public static class TestDevice
{
    /// <summary>
    /// Installs a device of the given platform with empty preferences, and the catalog service on
    /// the given network.
    /// </summary>
    public static MelvotroCatalogApiService Start(FakeNetwork network, HostDeviceInfo? device = null)
    {
        (device ?? new HostDeviceInfo()).Install();
        new FilePreferences(Path.Combine(Path.GetTempPath(), $"bramefen-test-{Guid.NewGuid()}.json")).Install();
        return new MelvotroCatalogApiService(new HttpClient(network), NullLogger<MelvotroCatalogApiService>.Instance);
    }

    public static BrameFenBridge Bridge(MelvotroCatalogApiService service) =>
        new(service, new DeviceAppDetector(NullLogger<DeviceAppDetector>.Instance));
}

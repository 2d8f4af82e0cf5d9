/*
 * Builds the MAUI host by registering the app, a font, the Blazor WebView and the singleton
 * services behind the native bridge.
 */
using Microsoft.AspNetCore.Components.WebView.Maui;
using BrameFen.Services;

namespace BrameFen;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
            });

        builder.Services.AddMauiBlazorWebView();

        // One HttpClient is shared for the app's lifetime, and any request that runs longer than
        // 10 seconds is cancelled.
        builder.Services.AddSingleton(sp => new HttpClient(new HttpClientHandler())
        {
            Timeout = TimeSpan.FromSeconds(10)
        });
        builder.Services.AddSingleton<IDeviceAppDetector, DeviceAppDetector>();
        builder.Services.AddSingleton<IMelvotroCatalogApiService, MelvotroCatalogApiService>();
        // Registered as a concrete type because Home injects BrameFenBridge directly.
        builder.Services.AddSingleton<BrameFenBridge>();

        return builder.Build();
    }
}

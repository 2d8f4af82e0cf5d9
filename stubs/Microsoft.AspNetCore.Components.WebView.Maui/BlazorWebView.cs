// Stand-in for the BlazorWebView control of Microsoft.AspNetCore.Components.WebView.Maui, which is
// not served here: the members that MainPage.xaml and MauiProgram use.
using Microsoft.Extensions.DependencyInjection;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2021/maui", "Microsoft.AspNetCore.Components.WebView.Maui")]

namespace Microsoft.AspNetCore.Components.WebView.Maui;

public class BlazorWebView : View
{
    /// <summary>The page to show, relative to the app's build output.</summary>
    public string? HostPage { get; set; }

    public List<RootComponent> RootComponents { get; } = new();
}

public class RootComponent
{
    /// <summary>The CSS selector of the host page's element that the component renders into.</summary>
    public string? Selector { get; set; }

    public Type? ComponentType { get; set; }
}

public static class BlazorWebViewServiceCollectionExtensions
{
    public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services)
    {
        return services.AddBlazorWebView();
    }
}

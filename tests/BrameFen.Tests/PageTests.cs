/*
 * Renders the Blazor pages with bUnit against a bridge whose network refuses every request, so its
 * data comes from the offline catalog. Home must hand the page script a DotNetObjectReference to
 * the bridge together with the init data, exactly once, and must stay up when the bridge fails.
 */
using BrameFen.Components;
using BrameFen.Components.Pages;
using BrameFen.Models;
using BrameFen.Services;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace BrameFen.Tests;

public class PageTests : BunitContext
{
    private const string OnNativeReady = "window.MelvotroNativeBridge.onNativeReady";

    [Fact]
    public void Home_HandsTheBridgeAndInitDataToThePageScriptOnce()
    {
        var bridge = TestDevice.Bridge(TestDevice.Start(new FakeNetwork(_ => null)));
        Services.AddSingleton(bridge);
        // bUnit's strict interop throws on unplanned calls, so this void call is accepted with any
        // arguments.
        JSInterop.SetupVoid(OnNativeReady, _ => true);

        var home = Render<Home>();
        // A second render must not call the script again, because VerifyInvoke expects exactly one
        // call.
        home.Render();

        var call = JSInterop.VerifyInvoke(OnNativeReady);
        Assert.Same(bridge, Assert.IsType<DotNetObjectReference<BrameFenBridge>>(call.Arguments[0]).Value);
        // Five apps: the offline catalog's count.
        Assert.Equal(5, Assert.IsType<NativeBridgeInitData>(call.Arguments[1]).Apps.Count);
    }

    [Fact]
    public void Home_WithAFailingBridge_StaysUpWithoutCallingThePage()
    {
        // The detector throws, so the page must render without reaching the script.
        Services.AddSingleton(new BrameFenBridge(TestDevice.Start(new FakeNetwork(_ => null)), new BrokenDetector()));

        Render<Home>();

        Assert.Empty(JSInterop.Invocations);
    }

    [Fact]
    public void Routes_RenderTheNotFoundPageForAnUnknownAddress()
    {
        Services.GetRequiredService<NavigationManager>().NavigateTo("/nowhere");

        var routes = Render<Routes>();

        Assert.Contains("Not Found", routes.Markup);
    }

    [Fact]
    public void TheApp_CreatesAWindowWhoseWebViewHostsRoutesInTheHostPage()
    {
        var app = MauiProgram.CreateMauiApp();

        var window = (Window)app.Services.GetRequiredService<IApplication>().CreateWindow(null);

        var webView = Assert.IsType<BlazorWebView>(Assert.IsType<MainPage>(window.Page).Content);
        Assert.Equal("wwwroot/index.html", webView.HostPage);
        var root = Assert.Single(webView.RootComponents);
        Assert.Equal(("#app", typeof(Routes)), (root.Selector, root.ComponentType));
        // The host page in the build output must contain the element that the #app selector
        // renders into.
        Assert.Contains("<div id=\"app\">", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, webView.HostPage!)));
    }

    private class BrokenDetector : IDeviceAppDetector
    {
        public Task<InstalledAppInfo?> DetectInstalledMelvotroAppAsync(IEnumerable<string> packageNames) =>
            throw new InvalidOperationException("detector failed");
    }
}

// Stand-in for the Windows host (WinUI/App), which can't run here: it installs the device and
// preferences stand-ins, builds the app, creates its window and shows the window's web view in a
// browser through the web view stand-in.
using BrameFen;
using BrameFen.Host;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

new HostDeviceInfo().Install();
// Kept under the user's local application data, so a saved server address lasts from run to run.
new FilePreferences(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BrameFen", "preferences.json")).Install();

var app = MauiProgram.CreateMauiApp();
var window = (Window)app.Services.GetRequiredService<IApplication>().CreateWindow(null);
var webView = (BlazorWebView)((ContentPage)window.Page!).Content;

var server = await LoopbackWebViewManager.ShowAsync(webView, app.Services);
Console.WriteLine($"{window.Title}: open {server.Urls.First()} in a browser; Ctrl+C stops it.");
await server.WaitForShutdownAsync();

/*
 * Root page that, after its first render, initializes the native bridge and hands the JavaScript
 * side a reference to the bridge along with the init data.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using BrameFen.Models;
using BrameFen.Services;

namespace BrameFen.Components.Pages;

[Route("/")]
public class Home : ComponentBase
{
    [Inject]
    private BrameFenBridge Bridge { get; set; } = default!;

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = default!;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs once, because later renders would otherwise re-initialize the bridge and create
        // more object references.
        if (firstRender)
        {
            try
            {
                NativeBridgeInitData initData = await Bridge.InitializeAsync();
                await JSRuntime.InvokeVoidAsync(
                    "window.MelvotroNativeBridge.onNativeReady",
                    DotNetObjectReference.Create(Bridge),
                    initData);
            }
            catch (Exception ex)
            {
                // Failures are only written to debug output, so the page stays up without a
                // working bridge.
                Debug.WriteLine($"BrameFen bridge init failed: {ex}");
            }
        }
    }
}

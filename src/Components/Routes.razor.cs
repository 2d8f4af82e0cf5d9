using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using BrameFen.Components.Layout;
using BrameFen.Components.Pages;

namespace BrameFen.Components;

public class Routes : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Router>(0);
        // Routes are discovered from the assembly holding MauiProgram; pages elsewhere are not
        // found.
        __builder.AddComponentParameter(1, "AppAssembly", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(typeof(MauiProgram).Assembly));
        // Unmatched addresses render this page rather than an empty view.
        __builder.AddComponentParameter(2, "NotFoundPage", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(typeof(NotFound)));
        __builder.AddAttribute(3, "Found", (global::Microsoft.AspNetCore.Components.RenderFragment<global::Microsoft.AspNetCore.Components.RouteData>)((routeData) => (__builder2) => {
            __builder2.OpenComponent<RouteView>(4);
            __builder2.AddComponentParameter(5, "RouteData", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(routeData));
            // Pages with no layout attribute are wrapped in MainLayout.
            __builder2.AddComponentParameter(6, "DefaultLayout", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(typeof(MainLayout)));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(7, "\r\n        ");
            // After navigation, focus moves to the first h1, so pages without one get no focus
            // change.
            __builder2.OpenComponent<FocusOnNavigate>(8);
            __builder2.AddComponentParameter(9, "RouteData", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(routeData));
            __builder2.AddComponentParameter(10, "Selector", "h1");
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}

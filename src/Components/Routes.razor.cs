/*
 * Root router that matches URLs against routable components in the app assembly, renders a match
 * through RouteView with MainLayout as the default layout, and otherwise shows the NotFound page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using BrameFen.Components.Layout;
using BrameFen.Components.Pages;

namespace BrameFen.Components;

public class Routes : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Router>(0);
        // Scanning MauiProgram's assembly is how the router finds Home and NotFound through their
        // Route attributes.
        builder.AddComponentParameter(1, "AppAssembly", typeof(MauiProgram).Assembly);
        builder.AddComponentParameter(2, "NotFoundPage", typeof(NotFound));
        builder.AddAttribute(3, "Found", (RenderFragment<RouteData>)((routeData) => (routeBuilder) => {
            routeBuilder.OpenComponent<RouteView>(4);
            routeBuilder.AddComponentParameter(5, "RouteData", routeData);
            routeBuilder.AddComponentParameter(6, "DefaultLayout", typeof(MainLayout));
            routeBuilder.CloseComponent();
            routeBuilder.AddMarkupContent(7, "\r\n        ");
            // After each navigation, moves focus to the page's first h1 element if it has one.
            routeBuilder.OpenComponent<FocusOnNavigate>(8);
            routeBuilder.AddComponentParameter(9, "RouteData", routeData);
            routeBuilder.AddComponentParameter(10, "Selector", "h1");
            routeBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BrameFen.Components.Layout;

public class MainLayout : LayoutComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Renders only the page body, adding no surrounding markup.
        __builder.AddContent(0, Body);
    }
}

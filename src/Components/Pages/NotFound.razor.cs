/*
 * Static page at /not-found, shown inside MainLayout, that renders a fixed heading and an apology
 * paragraph.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using BrameFen.Components.Layout;

namespace BrameFen.Components.Pages;

[Route("/not-found")]
[Layout(typeof(MainLayout))]
public class NotFound : ComponentBase
{
    /// <summary>
    /// Sequence numbers 0 and 1 identify the two markup blocks for render-tree diffing and should
    /// stay fixed.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<h3>Not Found</h3>\r\n");
        builder.AddMarkupContent(1, "<p>Sorry, the content you are looking for does not exist.</p>");
    }
}

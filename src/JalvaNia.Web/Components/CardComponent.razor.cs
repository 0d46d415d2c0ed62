/*
 * Holds a card's title, body and footer fragments and a body CSS class, hidden through a private
 * style string until Show clears it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace JalvaNia.Web.Components;

[Authorize]
public partial class CardComponent : ComponentBase
{
    [Parameter]
    public RenderFragment Title { get; set; }

    [Parameter]
    public RenderFragment Body { get; set; }

    [Parameter]
    public RenderFragment Footer { get; set; }

    [Parameter]
    public string BodyClass { get; set; } = "";

    private string StyleCss { get; set; } = "display: none";
    
    public void Show()
    {
        StyleCss = "";
        // Show and Hide change only private state, so this call forces the re-render.
        StateHasChanged();
    }

    public void Hide()
    {
        StyleCss = "display: none";
        StateHasChanged();
    }
}

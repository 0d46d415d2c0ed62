using Microsoft.AspNetCore.Components;

namespace JalvaNia.Web.Components;

public partial class ModalComponent : ComponentBase
{
    [Parameter]
    public RenderFragment Title { get; set; }

    [Parameter]
    public RenderFragment Body { get; set; }

    [Parameter]
    public RenderFragment Footer { get; set; }

    /// <summary>
    /// Starts hidden; callers hold a component reference and call Open to display the modal.
    /// </summary>
    private string StyleCss { get; set; } = "display: none";

    public void Open()
    {
        StyleCss = "display: block";
        StateHasChanged();
    }

    public void Close()
    {
        StyleCss = "display: none";
        StateHasChanged();
    }
}

// Stand-in for Syncfusion's split-button types (namespace Syncfusion.Blazor.SplitButtons): the
// click event arguments and SfDropDownButton, which the callers only name and never render.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.SplitButtons
{
    /// <summary>An item of a dropdown/split button was clicked.</summary>
    public class ClickEventArgs
    {
    }

    public class SfDropDownButton : ComponentBase
    {
    }
}

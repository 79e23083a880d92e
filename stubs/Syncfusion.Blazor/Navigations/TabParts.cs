// Stand-in for Syncfusion's TabHeader, TabAnimationSettings, TabAnimationPrevious and
// TabAnimationNext: a tab's header text (rendered where it stands, i.e. in the tab's header
// button) and the tab animation options (accepted; the stand-in switches tabs without animation).
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Navigations
{
    public class TabHeader : ComponentBase
    {
        [Parameter] public string Text { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "class", "e-tab-text");
            builder.AddContent(4, Text);
            builder.CloseElement();
        }
    }

    public class TabAnimationSettings : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }
    }

    public class TabAnimationPrevious : ComponentBase
    {
        [Parameter] public Syncfusion.Blazor.AnimationEffect Effect { get; set; }
        [Parameter] public int Duration { get; set; } = 600;
    }

    public class TabAnimationNext : ComponentBase
    {
        [Parameter] public Syncfusion.Blazor.AnimationEffect Effect { get; set; }
        [Parameter] public int Duration { get; set; } = 600;
    }
}

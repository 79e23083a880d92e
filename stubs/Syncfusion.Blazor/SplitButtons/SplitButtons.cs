// Stand-in for Syncfusion's split-button types (namespace Syncfusion.Blazor.SplitButtons): the
// click event arguments and SfDropDownButton, a button that shows its ChildContent (the menu)
// below it while open.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.SplitButtons
{
    /// <summary>An item of a dropdown/split button was clicked.</summary>
    public class ClickEventArgs
    {
        public string ItemText { get; set; }
    }

    public class SfDropDownButton : ComponentBase
    {
        [Parameter] public string Content { get; set; }
        [Parameter] public string IconCss { get; set; }
        [Parameter] public string CssClass { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        private bool open;

        /// <summary>Opens or closes the button's popup.</summary>
        public void Toggle()
        {
            open = !open;
            InvokeAsync(StateHasChanged);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "style", "position:relative;display:inline-block");
            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "type", "button");
            builder.AddAttribute(4, "class", SfUtil.Css("e-dropdown-btn e-btn", CssClass));
            builder.AddAttribute(5, "disabled", Disabled);
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => open = !open));
            if (!string.IsNullOrEmpty(IconCss))
            {
                builder.OpenElement(7, "span");
                builder.AddAttribute(8, "class", IconCss);
                builder.CloseElement();
            }
            builder.AddContent(9, Content);
            builder.AddContent(10, " ▾");
            builder.CloseElement();
            if (open)
            {
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "e-dropdown-popup e-popup-open");
                builder.AddAttribute(13, "style", "position:absolute;top:100%;left:0;z-index:1050;background:#fff;border:1px solid #bbb;min-width:100%");
                builder.AddContent(14, ChildContent);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}

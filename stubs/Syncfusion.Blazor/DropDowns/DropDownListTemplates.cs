// Stand-in for Syncfusion's DropDownListTemplates: item and value templates of an SfDropDownList;
// they register with the enclosing dropdown (which renders them in its popup list and its value
// box) and render nothing themselves.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.DropDowns
{
    internal interface ITemplatesHost<TItem>
    {
        DropDownListTemplates<TItem> Templates { get; set; }
        void Refresh();
    }

    public class DropDownListTemplates<TItem> : ComponentBase, IDisposable
    {
        [CascadingParameter] internal ITemplatesHost<TItem> Host { get; set; }

        [Parameter] public RenderFragment<TItem> ItemTemplate { get; set; }
        [Parameter] public RenderFragment<TItem> ValueTemplate { get; set; }

        protected override void OnInitialized()
        {
            if (Host == null) return;
            Host.Templates = this;
            Host.Refresh();
        }

        public void Dispose()
        {
            if (Host != null && Host.Templates == this)
            {
                Host.Templates = null;
                Host.Refresh();
            }
        }
    }
}

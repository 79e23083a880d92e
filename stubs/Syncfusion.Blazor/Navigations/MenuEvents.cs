// Stand-in for Syncfusion's MenuEvents: the open and item-selected callbacks of the enclosing
// SfContextMenu, which raises them. Renders nothing.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Navigations
{
    public class MenuEvents<TItem> : ComponentBase, IDisposable
    {
        [CascadingParameter] internal SfContextMenu<TItem> Menu { get; set; }

        [Parameter] public EventCallback<MenuEventArgs<TItem>> ItemSelected { get; set; }
        [Parameter] public EventCallback<BeforeOpenCloseMenuEventArgs<TItem>> OnOpen { get; set; }

        protected override void OnInitialized()
        {
            if (Menu != null) Menu.Events = this;
        }

        public void Dispose()
        {
            if (Menu != null && Menu.Events == this) Menu.Events = null;
        }
    }
}

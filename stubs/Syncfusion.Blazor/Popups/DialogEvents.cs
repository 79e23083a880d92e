// Stand-in for Syncfusion's DialogEvents: registers the open/close/overlay callbacks with the
// enclosing SfDialog, which raises them. Renders nothing.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Popups
{
    public class DialogEvents : ComponentBase, IDisposable
    {
        [CascadingParameter] internal SfDialog Dialog { get; set; }

        /// <summary>
        /// Only four callbacks exist here; Syncfusion's DialogEvents also has Opened, Created and
        /// Destroyed.
        /// </summary>
        [Parameter] public EventCallback<BeforeOpenEventArgs> OnOpen { get; set; }
        [Parameter] public EventCallback<BeforeCloseEventArgs> OnClose { get; set; }
        [Parameter] public EventCallback<CloseEventArgs> Closed { get; set; }
        [Parameter] public EventCallback<OverlayModalClickEventArgs> OnOverlayModalClick { get; set; }

        protected override void OnInitialized()
        {
            if (Dialog != null) Dialog.Events = this;
        }

        public void Dispose()
        {
            if (Dialog != null && Dialog.Events == this) Dialog.Events = null;
        }
    }
}

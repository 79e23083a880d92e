// Stand-in for Syncfusion's DialogPositionData: tells the enclosing SfDialog where to sit
// (X "left"/"center"/"right", Y "top"/"center"/"bottom"). Renders nothing.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Popups
{
    public class DialogPositionData : ComponentBase, IDisposable
    {
        [CascadingParameter] internal SfDialog Dialog { get; set; }

        [Parameter] public string X { get; set; }
        [Parameter] public string Y { get; set; }

        private string shownX, shownY;

        protected override void OnParametersSet()
        {
            if (Dialog == null) return;
            Dialog.PositionData = this;
            if (shownX != X || shownY != Y)
            {
                shownX = X;
                shownY = Y;
                Dialog.Refresh();
            }
        }

        public void Dispose()
        {
            if (Dialog != null && Dialog.PositionData == this) Dialog.PositionData = null;
        }
    }
}

// Stand-in for Syncfusion's SliderTicks and SliderTooltip: tick and value-tooltip options of the
// enclosing SfSlider (ticks become a <datalist> of the range input, the tooltip a value label).
// They render nothing.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Inputs
{
    internal interface ISliderHost
    {
        SliderTicks Ticks { get; set; }
        SliderTooltip Tooltip { get; set; }
        void Refresh();
    }

    public class SliderTicks : ComponentBase
    {
        [CascadingParameter] internal ISliderHost Slider { get; set; }

        [Parameter] public Placement Placement { get; set; } = Placement.None;
        [Parameter] public bool ShowSmallTicks { get; set; }
        [Parameter] public double LargeStep { get; set; } = 10;
        [Parameter] public double SmallStep { get; set; } = 1;

        protected override void OnInitialized()
        {
            if (Slider == null) return;
            Slider.Ticks = this;
            Slider.Refresh();
        }
    }

    public class SliderTooltip : ComponentBase
    {
        [CascadingParameter] internal ISliderHost Slider { get; set; }

        [Parameter] public bool IsVisible { get; set; }
        [Parameter] public TooltipShowOn ShowOn { get; set; } = TooltipShowOn.Auto;
        [Parameter] public TooltipPlacement Placement { get; set; } = TooltipPlacement.Before;

        protected override void OnInitialized()
        {
            if (Slider == null) return;
            Slider.Tooltip = this;
            Slider.Refresh();
        }
    }
}

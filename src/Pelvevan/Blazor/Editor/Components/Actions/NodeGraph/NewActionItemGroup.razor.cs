using Microsoft.AspNetCore.Components;

namespace Pelvevan.Blazor.Editor.Components.Actions.NodeGraph
{
    public partial class NewActionItemGroup : PelvevanSolutionComponentBase
    {
        /// <summary>The group's title; clicking it folds or unfolds the group.</summary>
        [Parameter] public string Title { get; set; }
        /// <summary>The palette buttons of the group.</summary>
        [Parameter] public RenderFragment ChildContent { get; set; }

        private bool collapsed;
    }
}

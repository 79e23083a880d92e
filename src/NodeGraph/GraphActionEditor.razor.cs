/*
 * Renders the bound action graph as an ActionCardComponent, passing it as the card's Action
 * parameter when the graph also implements IAction.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Models.Actions;
using Pelvevan.Models.Actions.Graph;

namespace Pelvevan.Blazor.Editor.Components.Actions.NodeGraph
{
    public class GraphActionEditor : PelvevanSolutionComponentBase
    {
        [Parameter] public INodeGraph? ActionGraph { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // A graph that is null or does not implement IAction produces no markup at all.
            if (ActionGraph is not null && (ActionGraph as IAction) is IAction a)
            {
                __builder.OpenComponent<ActionCardComponent>(0);
                __builder.AddComponentParameter(1, "Action", a);
                __builder.CloseComponent();
            }

        }

    }
}

/*
 * Takes an ActionVariable parameter but renders only a fixed markup string, without reading the
 * parameter.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo;

public class DataDebugInfoComponent : PelvevanSolutionComponentBase
{
    [Parameter]
    public ActionVariable ActionVariable { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<></>");
    }
}

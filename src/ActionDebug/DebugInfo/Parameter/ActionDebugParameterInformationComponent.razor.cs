/*
 * Renders a padded debug panel that lists action parameters, giving each entry of the Parameters
 * collection its own parameter viewer component inside one wrapping div.
 */
using System.Collections.ObjectModel;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter;

/// <summary>
/// Defines the <see cref="ActionDebugParameterInformationComponent" />
/// </summary>
public class ActionDebugParameterInformationComponent : PelvevanSolutionComponentBase
{
    #region Methods

    /// <summary>
    /// Renders a viewer for each parameter
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "debug-content p-3");
        // Every viewer uses sequence number 2 because Blazor expects a fixed sequence for each
        // source position, and repeated loop output is matched by order. An empty collection
        // leaves only the empty wrapper div.
        foreach (var parameter in Parameters)
        {
            builder.OpenComponent<DebugPelvevanParameterViewerComponent>(2);
            builder.AddComponentParameter(3, "Parameter", parameter);
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the Parameters
    /// </summary>
    [Microsoft.AspNetCore.Components.Parameter]
    public ObservableCollection<PelvevanParameter> Parameters { get; set; }

    #endregion
}

/*
 * Shows the debug settings of an update-entity action in a fixed order. It renders the shared
 * entity security block, then a Target BusinessEntity row when a target name is set, then a
 * parameter viewer for the target identifier labelled Identifier.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Setting;

/// <summary>
/// Defines the <see cref="UpdateEntityActionDebugSettingComponent" />
/// </summary>
public class UpdateEntityActionDebugSettingComponent : PelvevanSolutionComponentBase
{
    #region Methods

    /// <summary>
    /// Renders the entity security, the optional target business entity and the target identifier
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EntityBaseDebugSecurityComponent>(0);
        // The action is handed over as an IEntityAction, the same parameter type the list variant
        // passes to this security component.
        builder.AddComponentParameter(1, "EntityAction", (Pelvevan.Models.Actions.IEntityAction)UpdateEntityAction);
        builder.CloseComponent();

        // When TargetName is null or empty the row is skipped. The identifier block keeps its
        // fixed sequence numbers 10 to 14 in both cases, which lets Blazor match it across
        // renders.
        if (!string.IsNullOrEmpty(UpdateEntityAction.TargetName))
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row-item");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "name");
            builder.AddContent(6, "Target BusinessEntity");
            builder.CloseElement();
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "value");
            builder.AddContent(9, UpdateEntityAction.TargetName);
            builder.CloseElement();
            builder.CloseElement();
        }

        // The identifier viewer sits in its own setting div, apart from the row-item layout used
        // for the target name.
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "setting");
        builder.OpenComponent<DebugPelvevanParameterViewerComponent>(12);
        builder.AddComponentParameter(13, "Parameter", UpdateEntityAction.TargetIdentifier);
        builder.AddComponentParameter(14, "ParameterName", "Identifier");
        builder.CloseComponent();
        builder.CloseElement();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the UpdateEntityAction
    /// </summary>
    [Microsoft.AspNetCore.Components.Parameter]
    public Pelvevan.Models.Actions.UpdateEntityAction UpdateEntityAction { get; set; }

    #endregion
}

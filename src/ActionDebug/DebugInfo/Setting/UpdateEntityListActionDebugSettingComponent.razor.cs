/*
 * Shows the debug settings of an update-entity-list action. It renders the same security block and
 * optional Target BusinessEntity row as the single-entity variant, but has no identifier viewer.
 */
using Microsoft.AspNetCore.Components.Rendering;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Setting;

/// <summary>
/// Defines the <see cref="UpdateEntityListActionDebugSettingComponent" />
/// </summary>
public class UpdateEntityListActionDebugSettingComponent : PelvevanSolutionComponentBase
{
    #region Methods

    /// <summary>
    /// Renders the entity security and the optional target business entity
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EntityBaseDebugSecurityComponent>(0);
        // The list action is handed over as an IEntityAction, the same parameter type the single
        // update action uses for this security component.
        builder.AddComponentParameter(1, "EntityAction", (Pelvevan.Models.Actions.IEntityAction)UpdateEntityListAction);
        builder.CloseComponent();

        // A null or empty target name renders nothing further, so the output ends right after the
        // security block.
        if (!string.IsNullOrEmpty(UpdateEntityListAction.TargetName))
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row-item");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "name");
            builder.AddContent(6, "Target BusinessEntity");
            builder.CloseElement();
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "value");
            builder.AddContent(9, UpdateEntityListAction.TargetName);
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the UpdateEntityListAction
    /// </summary>
    [Microsoft.AspNetCore.Components.Parameter]
    public Pelvevan.Models.Actions.UpdateEntityListAction UpdateEntityListAction { get; set; }

    #endregion
}

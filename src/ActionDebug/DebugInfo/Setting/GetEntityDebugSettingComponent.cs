/*
 * Renders a get-entity action's debug settings: the shared suppress-flag row, the target entity
 * name when one is set, and the identifier parameter only when the action targets a record by
 * identifier.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Setting;

public class GetEntityDebugSettingComponent : PelvevanSolutionComponentBase
{
    [Parameter] public GetEntityAction GetEntityAction { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EntityBaseDebugSecurityComponent>(0);
        builder.AddComponentParameter(1, "EntityAction", (IEntityAction)GetEntityAction);
        builder.CloseComponent();

        if (!string.IsNullOrEmpty(GetEntityAction.TargetName))
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row-item");
            builder.AddMarkupContent(4, "<div class=\"name\">\n            Target BusinessEntity\n        </div>\n        ");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "value");
            builder.AddContent(7, GetEntityAction.TargetName);
            builder.CloseElement();
            builder.CloseElement();
        }

        // For any other TargetType nothing follows the name row, so the identifier's stored value
        // is hidden even if one is set.
        if (GetEntityAction.TargetType == TargetType.Identifier)
        {
            builder.OpenComponent<DebugPelvevanParameterViewerComponent>(8);
            builder.AddComponentParameter(9, "Parameter", GetEntityAction.TargetIdentifier);
            builder.AddComponentParameter(10, "ParameterName", "Identifier");
            builder.CloseComponent();
        }
    }
}

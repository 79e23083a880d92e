/*
 * Renders a delete-entity action's debug settings: the shared suppress-flag row from
 * EntityBaseDebugSecurityComponent, the target entity name when one is set, and a viewer for the
 * target identifier parameter.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Setting;

public class DeleteEntityActionDebugSettingComponent : PelvevanSolutionComponentBase
{
    [Parameter] public DeleteEntityAction DeleteEntityAction { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EntityBaseDebugSecurityComponent>(0);
        // The cast matches the IEntityAction type that the security component declares for its
        // EntityAction parameter, which lets every entity action reuse it.
        builder.AddComponentParameter(1, "EntityAction", (IEntityAction)DeleteEntityAction);
        builder.CloseComponent();

        // A null or empty TargetName leaves the row out instead of showing a blank value.
        if (!string.IsNullOrEmpty(DeleteEntityAction.TargetName))
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row-item");
            builder.AddMarkupContent(4, "<div class=\"name\">\n                Target BusinessEntity\n            </div>\n            ");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "value");
            builder.AddContent(7, DeleteEntityAction.TargetName);
            builder.CloseElement();
            builder.CloseElement();
        }

        // The identifier viewer renders whatever the TargetName check decided, unlike the
        // get-entity view, which shows it only for identifier targets.
        builder.OpenComponent<DebugPelvevanParameterViewerComponent>(8);
        builder.AddComponentParameter(9, "Parameter", DeleteEntityAction.TargetIdentifier);
        builder.AddComponentParameter(10, "ParameterName", "Identifier");
        builder.CloseComponent();
    }
}

/*
 * Renders a delete-entity-list action's debug settings as the shared suppress-flag row, followed
 * by the target entity name when TargetName is non-empty; unlike the single-entity delete view, it
 * shows no identifier parameter.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Setting;

public class DeleteEntityListActionDebugSettingComponent : PelvevanSolutionComponentBase
{
    [Parameter] public DeleteEntityListAction DeleteEntityListAction { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EntityBaseDebugSecurityComponent>(0);
        builder.AddComponentParameter(1, "EntityAction", (IEntityAction)DeleteEntityListAction);
        builder.CloseComponent();

        // Null or empty names skip this row, so an action without a target shows only the suppress
        // flags.
        if (!string.IsNullOrEmpty(DeleteEntityListAction.TargetName))
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row-item");
            builder.AddMarkupContent(4, "<div class=\"name\">\n            Target BusinessEntity\n        </div>\n        ");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "value");
            builder.AddContent(7, DeleteEntityListAction.TargetName);
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}

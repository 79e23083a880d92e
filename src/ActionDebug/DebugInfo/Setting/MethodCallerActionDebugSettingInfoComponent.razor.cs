/*
 * Shows which method a method-caller action calls and lists that call's return parameters.
 * OnParametersSet caches every MethodAction found among the solution's configured actions, and
 * GetMethodName searches that cache by the caller's MethodId while rendering. The cache therefore
 * has to be filled before BuildRenderTree runs, which Blazor's lifecycle does by calling
 * OnParametersSet first. Return parameters are listed as name and type rows, or replaced by a void
 * notice when the list is empty.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;
using Pelvevan.Services;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Setting;

public class MethodCallerActionDebugSettingInfoComponent : PelvevanSolutionComponentBase
{
    [Parameter]
    public MethodCallerAction MethodCallerAction { get; set; }

    [Inject]
    private ISolutionService solutionService { get; set; }

    /// <summary>
    /// Rebuilt on every parameter set, so a new Solution or MethodCallerAction re-reads the
    /// configured actions instead of keeping an old list.
    /// </summary>
    private List<MethodAction> methodActions;

    protected override void OnParametersSet()
    {
        List<IAction> actions = this.solutionService.GetSolutionConfigurations(base.Solution).Actions.ToList<IAction>();
        // OfType keeps only MethodAction instances, so every other action kind is dropped before
        // any lookup.
        this.methodActions = Enumerable.ToList<MethodAction>(Enumerable.OfType<MethodAction>(actions));
    }

    private string GetMethodName()
    {
        // Takes the first method whose ActionId equals MethodId; with no match the name is null
        // and the value cell renders empty.
        MethodAction methodAction = Enumerable.FirstOrDefault<MethodAction>(this.methodActions, x => x.ActionId == this.MethodCallerAction.MethodId);
        return methodAction?.Name;
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "row-item");
        __builder.AddMarkupContent(2, "<div class=\"name\">\n        Selected Method\n    </div>\n    ");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "value");
        __builder.AddContent(5, this.GetMethodName());
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(6, "\n");
        __builder.OpenElement(7, "div");
        __builder.AddAttribute(8, "class", "row-card");
        __builder.AddMarkupContent(9, "<div class=\"header\">\n        Return Parameters:\n\n    </div>\n    ");
        __builder.OpenElement(10, "div");
        __builder.AddAttribute(11, "class", "body");
        // ReturnParameters is read without a null check, so it must be set; an empty list yields
        // the single void row instead of any parameter rows.
        if (this.MethodCallerAction.ReturnParameters.Count == 0)
        {
            __builder.AddMarkupContent(12, "<div class=\"row-item\"><div class=\"name\">\n                    Method is void\n                </div></div>");
        }
        else
        {
            foreach (ActionVariableMeta actionVariableMeta in this.MethodCallerAction.ReturnParameters)
            {
                __builder.OpenElement(13, "div");
                __builder.AddAttribute(14, "class", "row-item");
                __builder.OpenElement(15, "div");
                __builder.AddAttribute(16, "class", "name");
                __builder.AddContent(17, actionVariableMeta.Name);
                __builder.CloseElement();
                __builder.AddMarkupContent(18, "\n                    ");
                __builder.OpenElement(19, "div");
                __builder.AddAttribute(20, "class", "value");
                __builder.AddContent(21, actionVariableMeta.Type.ToString());
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }
        __builder.CloseElement();
        __builder.CloseElement();
    }
}

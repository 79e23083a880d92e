/*
 * Renders the card that describes one MethodAction in the dropdown's item list. The card shows the
 * action's name, an optional group label and its description, then one line for the required input
 * variables and one for the return variables. GetItems turns each variable list into text, and
 * that text serves both as the visible content and as the hover title, so the two always match.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Models.Actions;
using System;
using System.Collections.Generic;

namespace Pelvevan.Blazor.Editor.Components.Actions.MethodCallerActions;

public class MethodSelectionItemsInformationComponent : PelvevanSolutionComponentBase
{
    /// <summary>
    /// Every member is read without a null check while rendering, so a MethodAction must be
    /// supplied before the card renders.
    /// </summary>
    [Parameter] public MethodAction? MethodAction { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "actionMeta-informationCard");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "main-informations d-flex");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "name d-flex align-items-center justify-content-center me-2");
        builder.AddAttribute(6, "title", "Name");
        builder.OpenElement(7, "div");
        builder.AddContent(8, MethodAction.Name);
        builder.CloseElement();
        // The group label is left out when GroupName is null or empty.
        if (!string.IsNullOrEmpty(MethodAction.GroupName))
        {
            builder.OpenElement(9, "small");
            builder.OpenElement(10, "b");
            builder.AddMarkupContent(11, "\n                    (Group : ");
            builder.AddContent(12, MethodAction.GroupName);
            builder.AddMarkupContent(13, ")\n\n                    ");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "description ");
        builder.AddContent(16, MethodAction.Description);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(17, "\n        ");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "parameters");
        // Long variable lists are clipped to one line with an ellipsis, and the title attribute on
        // each row carries the full text for hovering.
        builder.AddAttribute(20, "style", "white-space:nowrap ; overflow:hidden;text-overflow:ellipsis");
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "required");
        builder.AddAttribute(23, "title", "Parameters (" + GetItems(MethodAction.RequiredIncomingVariablesMeta) + ")");
        builder.AddMarkupContent(24, "<i><b>Required </b></i>\n                (\n\n                ");
        builder.AddContent(25, GetItems(MethodAction.RequiredIncomingVariablesMeta));
        builder.AddMarkupContent(26, "\n\n                )\n            ");
        builder.CloseElement();
        builder.AddMarkupContent(27, "\n            ");
        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "return");
        builder.AddAttribute(30, "title", "Parameters (" + GetItems(MethodAction.ReturnVariablesMeta) + ")");
        builder.AddMarkupContent(31, "<i><b>Return </b></i>\n                (\n                ");
        builder.AddContent(32, GetItems(MethodAction.ReturnVariablesMeta));
        builder.AddMarkupContent(33, "\n                )\n            ");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
   
    /// <summary>
    /// Formats each variable as its Type, a space, its Name and a trailing space, then joins them
    /// with commas. For example, (Int count) and (Text name) give "Int count ,Text name ". An empty
    /// list gives an empty string, so the row shows only the label and the empty parentheses.
    /// </summary>
    private string GetItems(List<ActionVariableMeta> actionVariables)
    {
        string items = "";

        List<string> result = new List<string>(); 
        foreach (var item in actionVariables)
        {
            result.Add($"{item.Type} {item.Name} ");
        }
        items = String.Join(",", result.ToArray());
        return items;
    }
    

}

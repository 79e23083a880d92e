/*
 * Renders a tooltip body with a heading naming the direction (incoming or outgoing) and kind of
 * the variables, followed by a numbered list of each variable's name and type.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Models.Actions;
using System.Collections.Generic;
using Pelvevan.Blazor.Core;

namespace Pelvevan.Blazor.Editor.Components.Actions
{
    public class ActionVariablesTooltipsComponent : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// The member names appear verbatim in the tooltip heading through their default string
        /// form.
        /// </summary>
        public enum VariableType
        {
            Local,
            Cascaded,
            Index
        }

        [Parameter]
        public List<ActionVariableMeta> ActionVariableMetas { get; set; }

        [Parameter]
        public VariableType VariableTypes { get; set; }

        [Parameter]
        public bool IsIncoming { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "variable-tooltips");
            __builder.AddAttribute(2, "style", "font-size: 15px;");
            __builder.OpenElement(3, "div");
            __builder.OpenElement(4, "p");
            __builder.OpenElement(5, "strong");
            __builder.OpenElement(6, "i");
            // For example, IsIncoming true with VariableTypes Cascaded gives the heading "Incoming
            // Cascaded".
            __builder.AddContent(7, (IsIncoming ? "Incoming" : "Outgoing") + " " + VariableTypes);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.OpenElement(8, "ol");
            __builder.AddAttribute(9, "style", "margin:.5rem !important");
            // One numbered entry per element, in list order; an empty list yields an empty ol.
            foreach (var item in ActionVariableMetas)
            {
                __builder.OpenElement(10, "li");
                __builder.AddAttribute(11, "style", "padding:.25rem !important");
                // Each entry reads as the name followed by the type in parentheses, built by
                // string concatenation.
                __builder.AddContent(12, item.Name + " (" + item.Type + ")");
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}

/*
 * Renders one parameter as a small two-column Type/Value table by handing it to a
 * ParameterRowComponent, and renders nothing while Parameter is null. The row always runs in
 * value-only mode with its label hidden. It receives the cascaded business entity edit model, and
 * its IsConstraint flag follows IsDynamicOnly.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.PelvevanModels;
using System;

namespace Pelvevan.Blazor.Editor.Components.Actions
{
    public class ActionParameterSelectorComponent : PelvevanSolutionComponentBase
    {
        #region Parameters
        [Parameter]
        public PelvevanParameter Parameter { get; set; }
        #endregion
        #region Cascaded Parameters
        /// <summary>
        /// Filled from an ancestor's CascadingValue named "BusinessEntity" and forwarded unchanged
        /// to the row; it stays null when no such ancestor supplies it.
        /// </summary>
        [CascadingParameter(Name = "BusinessEntity")]
        public BusinessEntityEditModel BSE { get; set; }
        #endregion
        #region Props
        /// <summary>
        /// Used only as the row's IsConstraint value; this component has no other use for it.
        /// </summary>
        [Parameter]
        public bool IsDynamicOnly { get; set; }
        #endregion
        #region BuildRenderTree
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // With no parameter nothing is emitted, not even the header row.
            if(Parameter != null)
            {
                __builder.OpenElement(0, "table");
                __builder.AddAttribute(1, "class", "table table-sm parameter-table");
                __builder.OpenElement(2, "tbody");
                __builder.AddMarkupContent(3, "<tr><td><strong>Type</strong></td>\n                <td><strong>Value</strong></td></tr>\n            ");
                __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions.ParameterRowComponent>(4);
                __builder.AddComponentParameter(5, "BSE", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Pelvevan.Models.EditModel.BusinessEntity.BusinessEntityEditModel>(BSE));
                __builder.AddComponentParameter(6, "ValueOnly", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                __builder.AddComponentParameter(7, "Parameter", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Pelvevan.Models.PelvevanModels.PelvevanParameter>(Parameter));
                __builder.AddComponentParameter(8, "ShowLabel", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                __builder.AddComponentParameter(9, "IsConstraint", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(IsDynamicOnly));
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }
        #endregion
    }
}

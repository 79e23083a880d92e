/*
 * Shows a Syncfusion drop-down for picking an ActionVariableTypes value, listing the enum member
 * names. The Value property implements two-way binding: its setter stores the new value and raises
 * ValueChanged whenever the value actually changes. This happens both when the drop-down reports a
 * selection and when a parent sets the parameter. Enable switches the drop-down on or off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Models.Actions;
using Syncfusion.Blazor.DropDowns;

namespace Pelvevan.Blazor.Editor.Components.Actions
{
    public class VariableTypeSelectionDropdownComponent : PelvevanSolutionComponentBase
    {
        private List<string> dataTypeList;

        [Parameter] public EventCallback<ActionVariableTypes?> ValueChanged { get; set; }

        private ActionVariableTypes? _value;
        [Parameter]
        public ActionVariableTypes? Value
        {
            get => _value;
            set
            {
                // Equal values are ignored, so reassigning the current value raises no event. The
                // event is fired without being awaited, before the new value is stored.
                if (_value != value)
                {
                    ValueChanged.InvokeAsync(value);
                    _value = value;
                }
            }
        }

        [Parameter] public bool Enable { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfDropDownList<ActionVariableTypes?, string>>(0);
            builder.AddComponentParameter(1, "Enabled", Enable);
            builder.AddComponentParameter(2, "DataSource", (IEnumerable<string>)dataTypeList);
            builder.AddComponentParameter(3, "Value", Value);
            // User selections go through the Value setter, so they reach the parent through
            // ValueChanged.
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<ActionVariableTypes?>(this, newValue => Value = newValue));
            builder.AddComponentParameter(5, "ValueExpression", (Expression<Func<ActionVariableTypes?>>)(() => Value));
            builder.CloseComponent();
        }

        protected override void OnParametersSet()
        {
            // Rebuilt on every parameter set from the enum's member names, in declaration order.
            dataTypeList = Enum.GetNames(typeof(ActionVariableTypes)).ToList();
        }
    }
}

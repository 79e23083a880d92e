/*
 * Renders the editor panel for a numeric input action's settings, writing every edit straight back
 * into the InputNumericSettings object it receives. Min and Max each get a row with a switch: when
 * on, ParameterRowComponent edits the limit's PelvevanParameter; when off, a clearable numeric box
 * edits its IntValue or DoubleValue, chosen by the cascaded input type. Decimal inputs get a
 * further row for decimal places and increment step. OnParametersSet must run before rendering so
 * that Min and Max exist when the render reads them.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Inputs;

namespace Pelvevan.Blazor.Editor.Components.Actions.InputActions;

/// <summary>
/// Holds no state of its own; the switch and text-box callbacks mutate the bound settings object
/// directly.
/// </summary>
public class InputNumericSettingsComponent : PelvevanSolutionComponentBase
{
    /// <summary>
    /// Required: the render and OnParametersSet dereference it without a null check.
    /// </summary>
    [Parameter]
    public InputNumericSettings InputNumericSettings { get; set; }
    
    /// <summary>
    /// Supplied by an ancestor cascading under this exact name; its InputType picks integer or
    /// double editors and whether the decimal row appears.
    /// </summary>
    [CascadingParameter(Name = "InputActionParameter")]
    public InputActionParameter InputParameter { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Each limit row sits in its own region because BuildLimitRow reuses sequence numbers 0 to
        // 31 on both calls; without the regions the diff would see two sibling subtrees with
        // colliding sequence numbers.
        builder.OpenRegion(0);
        BuildLimitRow(builder, "Min", InputNumericSettings.UseDynamicMin, MinTypeChanged, InputNumericSettings.Min);
        builder.CloseRegion();

        builder.AddMarkupContent(1, "\n\n");

        builder.OpenRegion(2);
        BuildLimitRow(builder, "Max", InputNumericSettings.UseDynamicMax, MaxTypeChanged, InputNumericSettings.Max);
        builder.CloseRegion();

        // Integer inputs stop after the two limit rows.
        if (InputParameter.InputType == InputActionTypes.Decimal)
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row align-items-center my-4");
            builder.AddMarkupContent(5, "<div class=\"col-2\"><b>Decimal Place</b></div>\n        ");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "col-4 ");
            builder.OpenComponent<SfNumericTextBox<int>>(8);
            // Caps the decimal-place box at 8.
            builder.AddComponentParameter(9, "Max", 8);
            builder.AddComponentParameter(10, "Value", InputNumericSettings.DecimalPlace);
            // The callback targets this component, so Blazor re-renders it after the settings
            // object is updated.
            builder.AddComponentParameter(11, "ValueChanged",
                EventCallback.Factory.Create<int>(this, value => InputNumericSettings.DecimalPlace = value));
            builder.AddComponentParameter(12, "ValueExpression",
                (System.Linq.Expressions.Expression<Func<int>>)(() => InputNumericSettings.DecimalPlace));
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(13, "\n        <div class=\"col-2\"><b>Increament Steps</b></div>\n        ");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "col-4 ");
            builder.OpenComponent<SfNumericTextBox<double>>(16);
            // Spin buttons move the value in half steps, for example 1.0 to 1.5.
            builder.AddComponentParameter(17, "Step", 0.5);
            builder.AddComponentParameter(18, "Value", InputNumericSettings.IncrementNumber);
            builder.AddComponentParameter(19, "ValueChanged",
                EventCallback.Factory.Create<double>(this, value => InputNumericSettings.IncrementNumber = value));
            builder.AddComponentParameter(20, "ValueExpression",
                (System.Linq.Expressions.Expression<Func<double>>)(() => InputNumericSettings.IncrementNumber));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }
    }

    /// <summary>
    /// Writes one labelled row whose rightmost column depends on useDynamic and, when fixed, on the
    /// input type; sequence numbers here are local to the caller's region.
    /// </summary>
    private void BuildLimitRow(RenderTreeBuilder builder, string label, bool useDynamic, Action<bool> onDynamicChanged, PelvevanParameter parameter)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row align-items-center my-4");
        builder.AddMarkupContent(2, $"<div class=\"col-2\"><b>{label}</b></div>\n    ");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "col-4 d-flex");
        builder.AddMarkupContent(5, $"<div>Dynamic {label}</div>\n        ");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "ms-2");
        builder.OpenComponent<SfSwitch<bool>>(8);
        builder.AddComponentParameter(9, "Checked", useDynamic);
        // The handler only stores the flag; the re-render that follows the callback switches this
        // row's editor.
        builder.AddComponentParameter(10, "CheckedChanged", EventCallback.Factory.Create<bool>(this, onDynamicChanged));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(11, "\n    ");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "col-6");
        // A dynamic limit edits the same PelvevanParameter through ParameterRowComponent, and its
        // fixed IntValue or DoubleValue is left as it is while hidden.
        if (useDynamic)
        {
            builder.OpenElement(14, "table");
            builder.AddAttribute(15, "class", "table table-sm parameter-table");
            builder.OpenElement(16, "tbody");
            builder.OpenComponent<ParameterRowComponent>(17);
            builder.AddComponentParameter(18, "IsConstraint", false);
            builder.AddComponentParameter(19, "ShowLabel", false);
            builder.AddComponentParameter(20, "ValueOnly", true);
            builder.AddComponentParameter(21, "Parameter", parameter);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }
        else if (InputParameter.InputType == InputActionTypes.Integer)
        {
            builder.OpenComponent<SfNumericTextBox<int?>>(22);
            // Clearing the box passes null through ValueChanged, so IntValue becomes null.
            builder.AddComponentParameter(23, "ShowClearButton", true);
            builder.AddComponentParameter(24, "Value", parameter.IntValue);
            builder.AddComponentParameter(25, "ValueChanged",
                EventCallback.Factory.Create<int?>(this, value => parameter.IntValue = value));
            builder.AddComponentParameter(26, "ValueExpression",
                (System.Linq.Expressions.Expression<Func<int?>>)(() => parameter.IntValue));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<SfNumericTextBox<double?>>(27);
            // As with the integer box, clearing stores null into DoubleValue.
            builder.AddComponentParameter(28, "ShowClearButton", true);
            builder.AddComponentParameter(29, "Value", parameter.DoubleValue);
            builder.AddComponentParameter(30, "ValueChanged",
                EventCallback.Factory.Create<double?>(this, value => parameter.DoubleValue = value));
            builder.AddComponentParameter(31, "ValueExpression",
                (System.Linq.Expressions.Expression<Func<double?>>)(() => parameter.DoubleValue));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Runs each time parameters are supplied, before the render that reads Min and Max.
    /// </summary>
    protected override void OnParametersSet()
    {
        // Null limits are replaced with empty parameters so BuildLimitRow can read IntValue or
        // DoubleValue and pass a non-null Parameter to ParameterRowComponent.
        InputNumericSettings.Min ??= new PelvevanParameter();
        InputNumericSettings.Max ??= new PelvevanParameter();

        if (InputParameter.InputType == InputActionTypes.Integer)
        {
            // InputValue is reset on every parameter set, as int 1 for Integer and double 1.0
            // otherwise, so its runtime type follows the input type.
            InputParameter.InputValue = 1;
        }
        else
        {
            InputParameter.InputValue = 1.0;
        }
    }

    /// <summary>
    /// Bound to the Min row's switch by BuildRenderTree; MaxTypeChanged does the same for Max.
    /// </summary>
    private void MinTypeChanged(bool check)
    {
        InputNumericSettings.UseDynamicMin = check;
    }

    private void MaxTypeChanged(bool check)
    {
        InputNumericSettings.UseDynamicMax = check;
    }
}

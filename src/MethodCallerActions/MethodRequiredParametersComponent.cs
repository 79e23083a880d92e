/*
 * Renders the method-input table with one row per RequiredParameters entry: the input's label, a
 * narrow spacer cell, an editor chosen by the input's type, and a clear-button cell. Each editor
 * reads and writes the row's own entry through change callbacks, usually its Parameter.Value and,
 * for single business entities, its ID. Variable choices come either from Action directly or from
 * the lists built in OnParametersSet. The clear button relies on CanClear and ClearValue from the
 * other part of the class.
 */
#pragma warning disable 1591

namespace Pelvevan.Blazor.Editor.Components.Actions.MethodCallerActions {
    using Pelvevan.Models.Actions;
    using System.Linq;

    public partial class MethodRequiredParametersComponent {
        /// <summary>
        /// Sequence numbers are fixed per position in this method rather than counted, so every row
        /// reuses the same numbers and the renderer matches rows by position; keep each number
        /// unique when adding markup.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "table");
            __builder.AddAttribute(1, "class", "table");
            __builder.AddAttribute(2, "style", "table-layout: fixed;");
            // Four columns sized 35, 15, 45 and 5 percent hold the label, a spacer, the editor and
            // the clear button; fixed table layout keeps these widths whatever the content.
            __builder.AddMarkupContent(3, "<colgroup><col style=\"width: 35%;\">\n        <col style=\"width: 15%;\">\n        <col style=\"width: 45%;\">\n        <col style=\"width: 5%;\"></colgroup>\n    ");
            // The header's colspan covers the spacer and editor cells that most type cases below
            // emit as a pair.
            __builder.AddMarkupContent(4, "<thead><tr><th>Method Inputs</th>\n            <th colspan=\"2\">Available Parameters</th>\n            <th></th></tr></thead>\n    ");
            __builder.OpenElement(5, "tbody");
            // RequiredParameters must be non-null; an empty list renders the header with an empty
            // body.
            using (System.Collections.Generic.List<Pelvevan.Models.Actions.ActionVariableDynamicMeta>.Enumerator en = RequiredParameters.GetEnumerator()) {
                while (en.MoveNext()) {
                    // input is declared inside the loop, so each callback below captures its own
                    // row's entry rather than the last one.
                    Pelvevan.Models.Actions.ActionVariableDynamicMeta input = en.Current;
                    // Ensures a parameter object exists before the editors below read
                    // input.Parameter.Value, so those bindings never dereference null.
                    if (input.Parameter == null) input.Parameter = new Pelvevan.Models.PelvevanModels.PelvevanParameter();
                    __builder.OpenElement(6, "tr");
                    __builder.OpenElement(7, "td");
                    __builder.AddAttribute(8, "class", "align-middle");
                    __builder.AddContent(9, InputLabel(input));
                    __builder.CloseElement();
                    // Groups types that share one editor; the grouping decides which variables
                    // each input can be bound to.
                    switch (input.Type) {
                        case ActionVariableTypes.Boolean:
                        case ActionVariableTypes.String:
                            __builder.AddMarkupContent(10, "<td class=\"align-middle\"></td>\n                        ");
                            __builder.OpenElement(11, "td");
                            __builder.AddAttribute(12, "class", "align-middle");
                            // Boolean and String inputs take free text instead of a variable
                            // choice, and each change writes straight into Parameter.Value.
                            __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.General.PelvevanVariable.PelvevanDynamicVariableTextbox>(13);
                            __builder.AddComponentParameter(14, "Width", (object)"100%");
                            __builder.AddComponentParameter(15, "Text", (object)input.Parameter.Value);
                            __builder.AddComponentParameter(16, "TextChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, __value => input.Parameter.Value = __value));
                            __builder.CloseComponent();
                            __builder.CloseElement();
                            break;
                        case ActionVariableTypes.Date:
                        case ActionVariableTypes.Guid:
                        case ActionVariableTypes.TimeSpan:
                            // Date, Guid and TimeSpan inputs use ParameterRowComponent, which
                            // receives the whole Parameter object instead of a string value with a
                            // change callback.
                            __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions.ParameterRowComponent>(17);
                            __builder.AddComponentParameter(18, "ValueOnly", (object)false);
                            __builder.AddComponentParameter(19, "IsNotRow", (object)true);
                            __builder.AddComponentParameter(20, "IsConstraint", (object)false);
                            __builder.AddComponentParameter(21, "Parameter", (object)input.Parameter);
                            __builder.AddComponentParameter(22, "ShowLabel", (object)false);
                            __builder.AddComponentParameter(23, "Action", (object)Action);
                            // The choices are filtered by a fixed set of types, not by this
                            // input's own type, so a Guid input sees the same choices as a Date
                            // input.
                            __builder.AddComponentParameter(24, "ActionVariableDataSource", (object)(Action.GetActionVariables().Where(variable => {
                                return
                                    variable.Type == ActionVariableTypes.TimeSpan ||
                                    variable.Type == ActionVariableTypes.Date ||
                                    variable.Type == ActionVariableTypes.Guid ||
                                    variable.Type == ActionVariableTypes.Boolean;
                            }).ToList()));
                            __builder.CloseComponent();
                            break;
                        case ActionVariableTypes.Enum:
                            __builder.AddMarkupContent(25, "<td class=\"align-middle\"></td>\n                        ");
                            __builder.OpenElement(26, "td");
                            __builder.AddAttribute(27, "class", "align-middle");
                            __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.General.ActionVariableDropdownList>(28);
                            __builder.AddComponentParameter(29, "Action", (object)Action);
                            // Every Enum variable is offered, whatever enum the input expects.
                            __builder.AddComponentParameter(30, "DataSource", (object)(Action.GetActionVariables().Where(variable => {
                                return variable.Type == ActionVariableTypes.Enum;
                            }).ToList()));
                            __builder.AddComponentParameter(31, "Value", (object)input.Parameter.Value);
                            __builder.AddComponentParameter(32, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, __value => input.Parameter.Value = __value));
                            __builder.CloseComponent();
                            __builder.CloseElement();
                            break;
                        case ActionVariableTypes.Model:
                        case ActionVariableTypes.Collection:
                        case ActionVariableTypes.ModelReference:
                            __builder.AddMarkupContent(33, "<td class=\"align-middle\"></td>\n                        ");
                            __builder.OpenElement(34, "td");
                            __builder.AddAttribute(35, "class", "align-middle");
                            // Model, Collection and ModelReference pass IsDataSource instead of a
                            // DataSource list, so the choices depend on how
                            // ActionVariableDropdownList handles that flag.
                            __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.General.ActionVariableDropdownList>(36);
                            __builder.AddComponentParameter(37, "Action", (object)Action);
                            __builder.AddComponentParameter(38, "IsDataSource", (object)true);
                            __builder.AddComponentParameter(39, "Value", (object)input.Parameter.Value);
                            __builder.AddComponentParameter(40, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, __value => input.Parameter.Value = __value));
                            __builder.CloseComponent();
                            __builder.CloseElement();
                            break;
                        case ActionVariableTypes.Integer:
                        case ActionVariableTypes.Double:
                        case ActionVariableTypes.Long:
                        case ActionVariableTypes.Decimal:
                        case ActionVariableTypes.Float:
                        case ActionVariableTypes.DateTime:
                        case ActionVariableTypes.Byte:
                        case ActionVariableTypes.Char:
                            __builder.AddMarkupContent(41, "<td class=\"align-middle\"></td>\n                        ");
                            __builder.OpenElement(42, "td");
                            __builder.AddAttribute(43, "class", "align-middle");
                            __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.General.ActionVariableDropdownList>(44);
                            __builder.AddComponentParameter(45, "Action", (object)Action);
                            // These types get only variables of exactly the same type through
                            // GetVariablesFor; a Long input is not offered Integer variables.
                            __builder.AddComponentParameter(46, "DataSource", (object)GetVariablesFor(input.Type));
                            __builder.AddComponentParameter(47, "Value", (object)input.Parameter.Value);
                            __builder.AddComponentParameter(48, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, __value => input.Parameter.Value = __value));
                            __builder.CloseComponent();
                            __builder.CloseElement();
                            break;
                        case ActionVariableTypes.BusinessEntity:
                            __builder.AddMarkupContent(49, "<td class=\"align-middle\"></td>\n                        ");
                            __builder.OpenElement(50, "td");
                            __builder.AddAttribute(51, "class", "align-middle");
                            // In debug mode the editor cell is still emitted but left empty, so
                            // the row keeps its four cells.
                            if (!IsDebugMode) {
                                __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.General.ActionVariableDropdownList>(52);
                                __builder.AddComponentParameter(53, "Action", (object)Action);
                                // Choices come from the entity list built in OnParametersSet, and
                                // the selection is stored on input.ID rather than on
                                // Parameter.Value.
                                __builder.AddComponentParameter(54, "DataSource", (object)incomingBusinessEntityMeta);
                                __builder.AddComponentParameter(55, "Value", (object)input.ID);
                                __builder.AddComponentParameter(56, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, __value => input.ID = __value));
                                __builder.CloseComponent();
                            }
                            __builder.CloseElement();
                            break;
                        case ActionVariableTypes.BusinessEntityList:
                            __builder.AddMarkupContent(57, "<td class=\"align-middle\"></td>\n                        ");
                            __builder.OpenElement(58, "td");
                            __builder.AddAttribute(59, "class", "align-middle");
                            __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.General.ActionVariableDropdownList>(60);
                            __builder.AddComponentParameter(61, "Action", (object)Action);
                            // Uses the entity-list cache from OnParametersSet and stores the
                            // choice in Parameter.Value, like the other dropdowns.
                            __builder.AddComponentParameter(62, "DataSource", (object)incomingBusinessListEntityMeta);
                            __builder.AddComponentParameter(63, "Value", (object)input.Parameter.Value);
                            __builder.AddComponentParameter(64, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, __value => input.Parameter.Value = __value));
                            __builder.CloseComponent();
                            __builder.CloseElement();
                            break;
                        default:
                            __builder.AddMarkupContent(65, "<td class=\"align-middle\" colspan=\"2\">\n                            Type is not implemented yet!\n                        </td>");
                            break;
                    }
                    // This last cell is always emitted so every row keeps four cells, even when no
                    // button is shown.
                    __builder.OpenElement(66, "td");
                    __builder.AddAttribute(67, "class", "align-middle text-center");
                    // Shown only for optional inputs whose type supports a method default; a
                    // required input never gets it.
                    if (CanClear(input)) {
                        __builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(68);
                        __builder.AddComponentParameter(69, "CssClass", (object)"e-flat e-small");
                        __builder.AddComponentParameter(70, "IconCss", (object)"fas fa-eraser text-secondary");
                        // A button of type Button does not submit any surrounding form when
                        // clicked.
                        __builder.AddComponentParameter(71, "Type", (object)Syncfusion.Blazor.Buttons.ButtonType.Button);
                        __builder.AddComponentParameter(72, "title", (object)"Clear the supplied value and use the method default when configured");
                        __builder.AddComponentParameter(73, "aria-label", (object)"Clear supplied value");
                        // A click runs ClearValue on this row's entry; because the callback
                        // targets this component, the component re-renders and the editors show
                        // the cleared value.
                        __builder.AddComponentParameter(74, "onclick", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => ClearValue(input)));
                        __builder.CloseComponent();
                    }
                    // Closes the clear-button cell and then the row.
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
            }
            // Closes the body and then the table, matching the elements opened before the loop.
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
#pragma warning restore 1591

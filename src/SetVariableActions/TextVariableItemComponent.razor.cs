/*
 * Draws the editor for one text-variable step of a set-variable action by hand through a
 * RenderTreeBuilder. It shows a Create/Update toggle, then a name box or a dropdown of existing
 * variables, a value row, the list of operators with their extra inputs, and a confirm button.
 * OnParametersSet runs before rendering: it fills a null Input or Operators and rebuilds both
 * dropdown sources. Every edit writes straight into the bound TextVariableItem object. The parent
 * is called back only through OnVariableCreate when the confirm button is clicked and OnNameChange
 * when a default name is filled in.
 */
using System.Linq.Expressions;
using Pelvevan.Models.Actions;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Blazor.Editor.Components.General;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;
using Pelvevan.Blazor.Editor.Components.General.PelvevanVariable;

namespace Pelvevan.Blazor.Editor.Components.Actions.SetVariableActions;

public class TextVariableItemComponent : PelvevanSolutionComponentBase
{
    [Parameter]
    public SetTextVariableItem TextVariableItem { get; set; }
    [Parameter]
    public SetVariableAction SetVariableAction { get; set; }
    [Parameter]
    public EventCallback<SetTextVariableItem> OnVariableCreate { get; set; }
    [Parameter]
    public EventCallback OnNameChange { get; set; }
    
    /// <summary>
    /// Names of the SetTextVariableOperationsTypes enum as strings, used as the items of every
    /// operator's type dropdown and rebuilt on each parameter set.
    /// </summary>
    private List<string> operationTypes;
    /// <summary>
    /// Variables offered as update targets: those of the action whose type is Any, Text or List.
    /// </summary>
    private List<ActionVariableMeta> incomingStringVariableSource;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Create / Update switch
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "d-flex mb-4");

        builder.OpenElement(4, "button");
        // The click handlers only flip IsUpdate, and the class strings read it, so the active mode
        // gets the filled style and the other gets the outline style. For example, when IsUpdate
        // is false, Create gets btn-secondary and Update gets btn-outline-secondary.
        builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { TextVariableItem.IsUpdate = false; }));
        builder.AddAttribute(6, "class", "btn " + (TextVariableItem.IsUpdate ? "btn-outline-secondary" : "btn-secondary"));
        builder.AddContent(7, "Create");
        builder.CloseElement();

        builder.OpenElement(8, "button");
        builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { TextVariableItem.IsUpdate = true; }));
        builder.AddAttribute(10, "class", "btn " + (TextVariableItem.IsUpdate ? "btn-secondary" : "btn-outline-secondary"));
        builder.AddContent(11, "Update");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        // Name or target variable, and the starting value
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "row");
        if (TextVariableItem.Input != null)
        {
            // Update mode picks an existing variable and stores its name in TargetVariable. Create
            // mode names a new variable through Input.Name instead.
            if (TextVariableItem.IsUpdate)
            {
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "form-group d-flex col-12 col-lg-3 w-100 d-flex align-items-center");
                builder.AddMarkupContent(16, "<div class=\"w-25\">Update Variable</div>");
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "d-flex w-75");
                builder.OpenComponent<ActionVariableDropdownList>(19);
                builder.AddComponentParameter(20, "Action", (IAction)SetVariableAction);
                builder.AddComponentParameter(21, "DataSource", incomingStringVariableSource);
                builder.AddComponentParameter(22, "Value", TextVariableItem.TargetVariable);
                builder.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { TextVariableItem.TargetVariable = value; }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "form-group d-flex col-12 col-lg-3 w-100 d-flex align-items-center");
                builder.AddMarkupContent(26, "<div class=\"w-25\">Name</div>");
                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "d-flex w-75");
                // An empty name is replaced before the textbox reads it. DefaultName sets the name
                // before its first await, so the box shows "New Text" in this same render.
                if (string.IsNullOrEmpty(TextVariableItem.Input.Name))
                {
                    DefaultName();
                }
                builder.OpenComponent<SfTextBox>(29);
                builder.AddComponentParameter(30, "Value", TextVariableItem.Input.Name);
                builder.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { TextVariableItem.Input.Name = value; }));
                // ValueExpression completes the Value/ValueChanged pair so the Syncfusion textbox
                // knows which property it is bound to.
                builder.AddComponentParameter(32, "ValueExpression", (Expression<Func<string>>)(() => TextVariableItem.Input.Name));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "form-group d-flex col-12 col-lg-3 w-100 d-flex align-items-center");
            builder.AddMarkupContent(35, "<div class=\"w-25\">Variable Value</div>");
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "d-flex w-75");
            builder.OpenElement(38, "table");
            builder.AddAttribute(39, "class", "table table-sm parameter-table");
            builder.OpenElement(40, "tbody");
            builder.OpenComponent<ParameterRowComponent>(41);
            builder.AddComponentParameter(42, "ValueOnly", true);
            // The same Input parameter whose name is edited above supplies the starting value
            // here, shown without its label.
            builder.AddComponentParameter(43, "Parameter", TextVariableItem.Input);
            builder.AddComponentParameter(44, "ShowLabel", false);
            builder.AddComponentParameter(45, "IsConstraint", false);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.AddMarkupContent(46, "<div class=\"row\"><div class=\"form-group col-12 col-lg-3\"><label>Operators :</label></div></div>");

        // Operators
        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "d-flex flex-wrap");
        if (TextVariableItem.Operators != null)
        {
            // Each operator gets one row: a type dropdown, one textbox per additional input and a
            // remove button. The foreach variable is a fresh variable on every pass, so each
            // lambda below edits its own operator.
            foreach (var op in TextVariableItem.Operators)
            {
                builder.OpenElement(49, "div");
                builder.AddAttribute(50, "class", "d-flex");

                builder.OpenElement(51, "div");
                builder.AddAttribute(52, "class", "type");
                // The dropdown's value is the enum, while its items are the enum's names as
                // strings taken from operationTypes.
                builder.OpenComponent<SfDropDownList<SetTextVariableOperationsTypes, string>>(53);
                builder.AddComponentParameter(54, "DataSource", (IEnumerable<string>)operationTypes);
                builder.AddComponentParameter(55, "Value", op.OperatorType);
                builder.AddComponentParameter(56, "ValueChanged", EventCallback.Factory.Create<SetTextVariableOperationsTypes>(this, value => { op.OperatorType = value; }));
                builder.AddComponentParameter(57, "ValueExpression", (Expression<Func<SetTextVariableOperationsTypes>>)(() => op.OperatorType));
                builder.AddAttribute(58, "ChildContent", (RenderFragment)(child =>
                {
                    // The events child routes a selection to OnOperationTypeSelect together with
                    // this row's operator, so a type change can reshape that operator's inputs.
                    child.OpenComponent<DropDownListEvents<SetTextVariableOperationsTypes, string>>(0);
                    child.AddComponentParameter(1, "OnValueSelect", EventCallback.Factory.Create<SelectEventArgs<string>>(this, x => OnOperationTypeSelect(x, op)));
                    child.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();

                // AdditionalInputs is iterated without a null check, so every operator in the list
                // must carry a list; AddOperator always creates one.
                foreach (var addInput in op.AdditionalInputs)
                {
                    builder.OpenElement(59, "div");
                    builder.AddAttribute(60, "class", "add-input");
                    builder.OpenComponent<PelvevanDynamicVariableTextbox>(61);
                    // The position is found by reference, so two inputs holding equal values still
                    // get their own index. With two inputs, the first shows "Target" and the
                    // second "Value".
                    builder.AddComponentParameter(62, "PlaceHolder", op.AdditionalInputs.FindIndex(x => ReferenceEquals(x, addInput)) == 0 ? "Target" : "Value");
                    builder.AddComponentParameter(63, "Text", addInput.Value);
                    builder.AddComponentParameter(64, "TextChanged", EventCallback.Factory.Create<string>(this, value => { addInput.Value = value; }));
                    builder.CloseComponent();
                    builder.CloseElement();
                }

                builder.OpenElement(65, "div");
                builder.AddAttribute(66, "class", "ms-auto d-flex align-items-center");
                builder.OpenElement(67, "button");
                builder.AddAttribute(68, "class", "btn btn-sm");
                // Removes this operator from the shared list; the next render drops its row.
                builder.AddAttribute(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { TextVariableItem.Operators.Remove(op); }));
                builder.AddMarkupContent(70, "<i class=\"fas fa-times text-danger\"></i>");
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }

            // The add button sits after the last operator and appears only when Operators is not
            // null.
            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "d-flex align-items-center");
            builder.OpenElement(73, "button");
            builder.AddAttribute(74, "class", "btn btn-sm");
            builder.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddOperator));
            builder.AddMarkupContent(76, "<i class=\"fas fa-plus text-success\"></i>");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        // Confirm
        builder.OpenElement(77, "div");
        builder.AddAttribute(78, "class", "row");
        builder.OpenElement(79, "div");
        builder.AddAttribute(80, "class", "variable-row");
        builder.OpenElement(81, "button");
        builder.AddAttribute(82, "class", "btn btn-success");
        builder.AddAttribute(83, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SetVariable));
        // The label follows the current mode, but the same SetVariable handler runs for both.
        builder.AddContent(84, TextVariableItem.IsUpdate ? "Update" : "Set Variable");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
    
    protected override void OnParametersSet()
    {
        // ??= only fills a missing value, so an Input or Operators list the parent already
        // supplied is kept as it is.
        TextVariableItem.Input ??= new PelvevanParameter();
        TextVariableItem.Operators ??= new List<SetTextVariableOperator>();
        // Enum.GetNames returns the names ordered by the enum's underlying values, and the
        // dropdown lists them in that order.
        operationTypes = Enum.GetNames(typeof(SetTextVariableOperationsTypes)).ToList();
        // The action's variables are filtered to the types a text value can be written into, for
        // the Update dropdown.
        incomingStringVariableSource = SetVariableAction.GetAllActionVariableMetas()
            .Where(av => av.Type is ActionVariableTypes.Any or ActionVariableTypes.Text or ActionVariableTypes.List).ToList();
    }

    /// <summary>
    /// Called from each operator's OnValueSelect handler. The selected item text is lowercased
    /// before the comparison, so any casing of the name matches.
    /// </summary>
    private void OnOperationTypeSelect(SelectEventArgs<string> args, SetTextVariableOperator op)
    {
        // Choosing "replace" resets the operator to exactly two inputs, however many it held
        // before. Any other type clears the list.
        if (args.ItemData.ToLower() == "replace")
        {
            op.AdditionalInputs.Clear();
            op.AdditionalInputs.Add(new PelvevanParameter());
            op.AdditionalInputs.Add(new PelvevanParameter());
        }
        else
        {
            op.AdditionalInputs.Clear();
        }
    }
    /// <summary>
    /// A new operator starts with two empty inputs, the same shape a "replace" selection produces.
    /// Its type is left at whatever SetTextVariableOperator sets by default.
    /// </summary>
    private void AddOperator()
    {
        var op = new SetTextVariableOperator();
        op.AdditionalInputs = new List<PelvevanParameter>();
        op.AdditionalInputs.Add(new PelvevanParameter());
        op.AdditionalInputs.Add(new PelvevanParameter());
        // Appending to the bound list is enough; the next render draws the new row from
        // TextVariableItem.Operators.
        TextVariableItem.Operators.Add(op);
    }

    /// <summary>
    /// Hands the edited item object itself to the parent, which decides what creating or updating
    /// means. The method is async void so it fits the click callback factory.
    /// </summary>
    private async void SetVariable()
    {
        await OnVariableCreate.InvokeAsync(TextVariableItem);
    }

    /// <summary>
    /// Sets the name before the await, so BuildRenderTree sees it immediately; OnNameChange is then
    /// raised with no argument.
    /// </summary>
    private async void DefaultName()
    {
        TextVariableItem.Input.Name = "New Text";
        await OnNameChange.InvokeAsync();
    }
}

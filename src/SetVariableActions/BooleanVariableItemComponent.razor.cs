/*
 * Renders the editor panel for one boolean variable item of a set-variable action, building the
 * render tree by hand with RenderTreeBuilder. OnParametersSet fills a null Input or OrConstraint
 * and collects the action's boolean-typed variables before rendering. The mode buttons write
 * IsUpdate and InputType directly onto the shared item, and the next render switches between the
 * create and update sections and between the constant and compare sections. The final button
 * passes the item to the parent through OnVariableCreate. A blank name is replaced with a default
 * during rendering, and the parent is told through OnNameChange.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Components.General;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Models.PelvevanModels;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Inputs;
using System.Linq;
using System.Linq.Expressions;

namespace Pelvevan.Blazor.Editor.Components.Actions.SetVariableActions
{
    /// <summary>
    /// The parent owns the item, and this component changes it in place rather than working on a
    /// copy, so every edit is already visible to the parent before OnVariableCreate fires.
    /// </summary>
    public class BooleanVariableItemComponent : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// Required: OnParametersSet and BuildRenderTree both dereference it without a null check.
        /// </summary>
        [Parameter] public SetBooleanVariableItem BooleanVariableItem { get; set; }
        /// <summary>
        /// Supplies the variable list for the update picker and is passed as the Action to child
        /// components.
        /// </summary>
        [Parameter] public SetVariableAction SetVariableAction { get; set; }

        /// <summary>
        /// Raised without arguments after DefaultName has assigned a default name.
        /// </summary>
        [Parameter] public EventCallback OnNameChange { get; set; }


        /// <summary>
        /// Receives the same item instance that was edited, not a snapshot of it.
        /// </summary>
        [Parameter] public EventCallback<SetBooleanVariableItem> OnVariableCreate { get; set; }

        /// <summary>
        /// Holds the action's variables whose Type is Boolean; it is refreshed only in
        /// OnParametersSet.
        /// </summary>
        List<ActionVariableMeta> incomingNumberVariableSource;

        /// <summary>
        /// Sequence numbers are fixed per call site so the renderer can match nodes between
        /// renders; the foreach below reuses 73 to 79 on every iteration.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "d-flex mb-4");
            builder.OpenElement(4, "button");
            // The callback is created with this as its receiver, so the component re-renders after
            // the click and the button styles follow the new IsUpdate value.
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BooleanVariableItem.IsUpdate = false));
            // The active mode gets the solid style: with IsUpdate false, Create is btn-secondary
            // and Update is btn-outline-secondary.
            builder.AddAttribute(6, "class", "btn " + (!BooleanVariableItem.IsUpdate ? "btn-secondary" : "btn-outline-secondary"));
            builder.AddContent(7, "Create");
            builder.CloseElement();
            builder.AddMarkupContent(8, "\n        ");
            builder.OpenElement(9, "button");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BooleanVariableItem.IsUpdate = true));
            builder.AddAttribute(11, "class", "btn " + (BooleanVariableItem.IsUpdate ? "btn-secondary" : "btn-outline-secondary"));
            builder.AddContent(12, "Update");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(13, "\n\n");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "row");
            // When Input is null, the whole editing block is skipped, leaving only the mode
            // buttons and the submit button.
            if (BooleanVariableItem.Input != null)
            {
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "form-group d-flex col-12 col-lg-3 w-100 d-flex align-items-center");
                builder.AddMarkupContent(18, "<div class=\"w-25\">\n                Name\n            </div>\n            ");
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "d-flex w-75");
                // Runs during rendering. DefaultName sets the name before its first await, so the
                // text box below already shows NewBoolean on this pass.
                if (string.IsNullOrEmpty(BooleanVariableItem.Input.Name))
                {
                    DefaultName();
                }
                builder.OpenComponent<SfTextBox>(21);
                builder.AddComponentParameter(22, "Value", BooleanVariableItem.Input.Name);
                builder.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<string>(this, value => BooleanVariableItem.Input.Name = value));
                // ValueExpression lets SfTextBox identify the bound property, in the same way as
                // standard Blazor bound inputs.
                builder.AddComponentParameter(24, "ValueExpression", (Expression<Func<string>>)(() => BooleanVariableItem.Input.Name));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                // The target-variable picker appears only in update mode; its value is the
                // TargetVariable string.
                if (BooleanVariableItem.IsUpdate)
                {
                    builder.OpenElement(25, "div");
                    builder.AddAttribute(26, "class", "form-group d-flex col-12 col-lg-3 w-100 d-flex align-items-center");
                    builder.AddMarkupContent(27, "<div class=\"w-25\">\n                    Update Variable\n                </div>\n                ");
                    builder.OpenElement(28, "div");
                    builder.AddAttribute(29, "class", "d-flex w-75");
                    builder.OpenComponent<ActionVariableDropdownList>(30);
                    builder.AddComponentParameter(31, "Action", (IAction)SetVariableAction);
                    // This list is rebuilt only when parameters are set, not on re-renders caused
                    // by clicks.
                    builder.AddComponentParameter(32, "DataSource", incomingNumberVariableSource);
                    builder.AddComponentParameter(33, "Value", BooleanVariableItem.TargetVariable);
                    builder.AddComponentParameter(34, "ValueChanged", EventCallback.Factory.Create<string>(this, value => BooleanVariableItem.TargetVariable = value));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "row");
                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "d-flex mb-4");
                builder.OpenElement(39, "button");
                builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BooleanVariableItem.InputType = BooleanInputType.Constant));
                builder.AddAttribute(41, "class", "btn " + (BooleanVariableItem.InputType == BooleanInputType.Constant ? "btn-secondary" : "btn-outline-secondary"));
                builder.AddContent(42, "Constant");
                builder.CloseElement();
                builder.AddMarkupContent(43, "\n                ");
                builder.OpenElement(44, "button");
                builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BooleanVariableItem.InputType = BooleanInputType.Compare));
                builder.AddAttribute(46, "class", "btn " + (BooleanVariableItem.InputType == BooleanInputType.Compare ? "btn-secondary" : "btn-outline-secondary"));
                builder.AddContent(47, "Compare");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // Any InputType other than Constant falls through to the compare section.
                if (BooleanVariableItem.InputType == BooleanInputType.Constant)
                {
                    builder.OpenElement(48, "div");
                    builder.AddAttribute(49, "class", "form-group d-flex col-12 col-lg-3 w-100 d-flex align-items-center");
                    builder.AddMarkupContent(50, "<div class=\"w-25\">\n                    Variable Value\n                </div>\n                ");
                    builder.OpenElement(51, "div");
                    builder.AddAttribute(52, "class", "d-flex w-75");
                    builder.OpenComponent<SfSwitch<bool>>(53);
                    builder.AddComponentParameter(54, "OnLabel", "True");
                    builder.AddComponentParameter(55, "OffLabel", "False");
                    builder.AddComponentParameter(56, "Checked", BooleanVariableItem.ConstValue);
                    builder.AddComponentParameter(57, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => BooleanVariableItem.ConstValue = value));
                    builder.AddComponentParameter(58, "CheckedExpression", (Expression<Func<bool>>)(() => BooleanVariableItem.ConstValue));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(59, "div");
                    builder.AddAttribute(60, "class", "form-group col-12 col-lg-3 w-100 align-items-center");
                    builder.OpenElement(61, "div");
                    builder.AddAttribute(62, "class", " d-flex");
                    builder.AddMarkupContent(63, "<div>\n                        Compare\n\n                    </div>\n                    ");
                    builder.OpenElement(64, "div");
                    builder.AddAttribute(65, "class", "ms-2");
                    builder.OpenElement(66, "button");
                    builder.AddAttribute(67, "class", "btn btn-sm");
                    // Adds a blank constraint; the re-render after the click appends one more
                    // OrConstraintComponent for it.
                    builder.AddAttribute(68, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BooleanVariableItem.OrConstraint.Add(new ConstraintsEditModel())));
                    builder.AddMarkupContent(69, "<i class=\"fas fa-plus text-success\"></i>");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(70, "\n                ");
                    builder.OpenElement(71, "div");
                    builder.AddAttribute(72, "class", "orConstraint-container mt-3");
                    foreach (var cons in BooleanVariableItem.OrConstraint)
                    {
                        // An Or separator goes before every constraint except the first, matched
                        // by reference against First(); for three constraints A, B and C this
                        // renders A, Or, B, Or, C.
                        if (BooleanVariableItem.OrConstraint != null && BooleanVariableItem.OrConstraint.First() != cons)
                        {
                            builder.AddMarkupContent(73, "<div class=\"d-flex justify-content-center align-items-center m-2\"><div style=\"font-size:17px;\"><strong>Or</strong></div></div>");
                        }
                        builder.OpenComponent<OrConstraintComponent>(74);
                        builder.AddComponentParameter(75, "Action", (IAction)SetVariableAction);
                        builder.AddComponentParameter(76, "DoubleSideCompare", true);
                        builder.AddComponentParameter(77, "Constraints", cons);
                        // Each iteration captures its own cons, so every delete callback removes
                        // the constraint it was rendered with.
                        builder.AddComponentParameter(78, "OnConstraintDelete", EventCallback.Factory.Create(this, () => HandleDelete(cons)));
                        builder.AddComponentParameter(79, "Title", "Where condition");
                        builder.CloseComponent();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.AddMarkupContent(80, "\n");

            builder.OpenElement(81, "div");
            builder.AddAttribute(82, "class", "row");
            builder.OpenElement(83, "div");
            builder.AddAttribute(84, "class", "variable-row");
            builder.OpenElement(85, "button");
            builder.AddAttribute(86, "class", "btn btn-success");
            // The parent decides what setting or updating means; this component only hands the
            // item over.
            builder.AddAttribute(87, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SetVariable));
            // The label follows the mode chosen above: Update when IsUpdate is true, otherwise Set
            // Variable.
            builder.AddContent(88, BooleanVariableItem.IsUpdate ? "Update" : "Set Variable");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs before rendering whenever the parent supplies parameters, so the ??= assignments
        /// guarantee BuildRenderTree can read Input and iterate OrConstraint.
        /// </summary>
        protected override void OnParametersSet()
        {
            BooleanVariableItem.Input ??= new();
            BooleanVariableItem.OrConstraint ??= new();

            // The filter keeps only variables of the Boolean type for the update dropdown.
            incomingNumberVariableSource = SetVariableAction.GetActionVariables(x => x.Type == ActionVariableTypes.Boolean);
        }
        /// <summary>
        /// Because the method is async void, the caller cannot await the callback, and exceptions
        /// it throws are not returned to the click handler.
        /// </summary>
        private async void SetVariable()
        {
            await OnVariableCreate.InvokeAsync(BooleanVariableItem);
        }
        /// <summary>
        /// Assigns the name synchronously, then raises OnNameChange; the render that called it does
        /// not wait for the parent's handler.
        /// </summary>
        private async void DefaultName()
        {
            BooleanVariableItem.Input.Name = "NewBoolean";
            await OnNameChange.InvokeAsync();

        }
        /// <summary>
        /// Removes the given constraint from OrConstraint, then requests a re-render so its
        /// OrConstraintComponent and the separator before it disappear.
        /// </summary>
        private void HandleDelete(Pelvevan.Models.EditModel.CopyAction.ConstraintsEditModel constraint)
        {

            BooleanVariableItem.OrConstraint.Remove(constraint);
            StateHasChanged();
        }
    }
}

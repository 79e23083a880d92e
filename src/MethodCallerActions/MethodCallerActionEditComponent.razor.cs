using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Pelvevan.Blazor.Editor.Services;
using Pelvevan.Models.Actions;
using Pelvevan.Services;
using Syncfusion.Blazor.Buttons;

namespace Pelvevan.Blazor.Editor.Components.Actions.MethodCallerActions
{
    /// <summary>
    /// Edit component for a MethodCallerAction. 
    /// Responsible for selecting the target method and initializing input/output contract synchronization.
    /// </summary>
    public class MethodCallerActionEditComponent : PelvevanSolutionComponentBase
    {
        [Inject] private ISolutionService solutionService { get; set; }
        [Inject] private IActionService actionService { get; set; }

        #region Component Parameters

        /// <summary>
        /// The current instance of the method caller action being edited.
        /// </summary>
        [Parameter] public MethodCallerAction MethodCallerAction { get; set; }

        /// <summary>
        /// Event triggered when the user selects a new method from the dropdown list.
        /// </summary>
        [Parameter] public EventCallback<MethodAction> OnMethodActionSelect { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether the action refers to a base method. 
        /// Default is false.
        /// </summary>

        [Parameter] public bool IsBaseMethodCaller { get; set; } = false;

        /// <summary>
        /// Gets or sets a value indicating whether all `Method` variables should be returned, regardless of their type. 
        /// Set this property to true to include all methods or false to use only `void` methods(default). 
        /// </summary>
        [Parameter] public bool ReturnAllVariables { get; set; } = false;
        #endregion

        private string inUseVariableMessage = "";

        /// <summary>
        /// Optional list of accepted method return types.
        /// Passed to the dropdown component.
        /// </summary>
        [Parameter] public List<ActionVariableTypes?> MethodTypes { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "edit-card");
            builder.AddMarkupContent(2, "<div class=\"card-header\"><label>Select Method: </label></div>\n    ");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card-element");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "w-100");
            // The tooltip explains why the dropdown is disabled; it stays empty while the method
            // can still be changed.
            builder.AddAttribute(7, "title", inUseVariableMessage);
            builder.OpenComponent<MethodSelectionDropdownListComponent>(8);
            builder.AddComponentParameter(9, "Enable", CheckOutputDropdown());
            builder.AddComponentParameter(10, "IgnoreVoidMethods", ReturnAllVariables);
            builder.AddComponentParameter(11, "OnInputSelect", EventCallback.Factory.Create<MethodAction>(this, MethodSelected));
            builder.AddComponentParameter(12, "MethodTypes", MethodTypes);
            builder.AddComponentParameter(13, "IsBaseMethodSelection", IsBaseMethodCaller);
            builder.AddComponentParameter(14, "Value", MethodCallerAction.MethodId);
            // Updates the method id directly on the action. MethodSelected compares against
            // MethodId, so if this binding runs before OnInputSelect, the id has already changed
            // and the input reload is skipped.
            builder.AddComponentParameter(15, "ValueChanged", (Action<string>)(value => MethodCallerAction.MethodId = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(16, "\n\n");

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "edit-card");
            builder.AddMarkupContent(19, "<div class=\"card-header\"><label>Execution</label></div>\n    ");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "card-element");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "d-flex align-items-center gap-2");
            builder.OpenComponent<SfSwitch<bool>>(24);
            // Locked while the method returns values, because OnParametersSet and MethodSelected
            // force WaitForCompletion to true in that case and the user must not turn it off.
            builder.AddComponentParameter(25, "Disabled", SelectedMethodHasOutputs);
            builder.AddComponentParameter(26, "Checked", MethodCallerAction.WaitForCompletion);
            builder.AddComponentParameter(27, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => MethodCallerAction.WaitForCompletion = value));
            builder.AddComponentParameter(28, "CheckedExpression", (Expression<Func<bool>>)(() => MethodCallerAction.WaitForCompletion));
            builder.CloseComponent();
            builder.AddMarkupContent(29, "\n            ");
            builder.AddMarkupContent(30, "<label>Wait for completion</label>");
            builder.CloseElement();
            if (SelectedMethodHasOutputs)
            {
                builder.AddMarkupContent(31, "<small>Methods with return values must finish before the action can continue.</small>");
            }
            builder.CloseElement();
            builder.CloseElement();

            // Input parameters are shown only once a method has been chosen, because an empty id
            // has no contract to show.
            if (!string.IsNullOrEmpty(MethodCallerAction.MethodId))
            {
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "edit-card");
                builder.AddMarkupContent(34, "<div class=\"card-header\"><div><label>Input Parameters : </label></div></div>\n        ");
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "card-element");
                builder.OpenElement(37, "div");
                builder.OpenComponent<MethodRequiredParametersComponent>(38);
                builder.AddComponentParameter(39, "Action", (IAction)MethodCallerAction);
                builder.AddComponentParameter(40, "RequiredParameters", MethodCallerAction.RequiredParameters);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Forces waiting for completion when the selected method returns values.
        /// </summary>
        protected override void OnParametersSet()
        {
            // The base call runs first so that Solution is available before
            // SelectedMethodHasOutputs reads it.
            base.OnParametersSet();

            if (SelectedMethodHasOutputs)
            {
                // Applied on every parameter set, so an action loaded with WaitForCompletion off
                // but with outputs is corrected before its first render.
                MethodCallerAction.WaitForCompletion = true;
            }
        }

        /// <summary>
        /// Invoked when the user changes the action selected from the dropdown list.
        /// Re-synchronizes the contract of the method caller action.
        /// </summary>
        /// <param name="methodAction">The method action selected by the user.</param>
        private void MethodSelected(MethodAction methodAction)
        {
            // A method with return values always forces waiting, even when the same method is
            // selected again.
            if (methodAction.ReturnVariablesMeta.Count > 0)
            {
                MethodCallerAction.WaitForCompletion = true;
            }
            // Re-selecting the current method leaves the inputs as they are; they are only
            // reloaded when the method id actually changes.
            if (methodAction.ActionId != MethodCallerAction.MethodId)
            {
                // Inputs are reloaded before the parent is notified or the component re-renders,
                // so both see the new contract.
                MethodCallerContractSynchronizer.ReloadInputs(MethodCallerAction, methodAction);
                // The caller takes copies of the method's return variables and passes them on.
                MethodCallerAction.ReturnParameters = JsonConvert.DeserializeObject<List<ActionVariableMeta>>(JsonConvert.SerializeObject(methodAction.ReturnVariablesMeta));

                // A base method caller hands the re-render over to the parent through the
                // callback, while a normal caller refreshes itself.
                if (IsBaseMethodCaller)
                {
                    OnMethodActionSelect.InvokeAsync(methodAction);
                }
                else
                {
                    StateHasChanged();
                }
            }
        }

        private bool SelectedMethodHasOutputs
        {
            get
            {
                // Reads the solution configuration on every access; the property is evaluated
                // several times per render and again in OnParametersSet.
                var selectedMethod = solutionService.GetSolutionConfigurations(Solution).Actions
                    .OfType<MethodAction>()
                    .FirstOrDefault(action => action.ActionId == MethodCallerAction.MethodId);

                // Outputs count if either the selected method declares return variables or the
                // action already holds return parameters, so an action keeps the lock even when
                // its method is no longer found in the solution configuration.
                return selectedMethod?.ReturnVariablesMeta?.Count > 0 ||
                       MethodCallerAction.ReturnParameters?.Count > 0;
            }
        }

        private bool CheckOutputDropdown()
        {
            // Reset on every call so the tooltip clears once no output is in use any more. This
            // runs during rendering, before the title attribute is emitted, so the message set
            // here is the one shown.
            inUseVariableMessage = "";

            // ActionName and ActionDescription are skipped, so their use in child actions never
            // locks the method choice; only the method's own outputs do.
            var outputCascadedVariables = MethodCallerAction.OutgoingCascadedVariablesMeta.Where(x => x.LocalName != "ActionName" && x.LocalName != "ActionDescription");
            List<VariableInUseLog> variablesOutputInUse;

            if (outputCascadedVariables != null)
            {
                foreach (ActionVariableMeta outputVariable in outputCascadedVariables)
                {
                    variablesOutputInUse = MethodCallerAction.VariableIsInUse(outputVariable);
                    if (variablesOutputInUse is not null && variablesOutputInUse.Count > 0)
                    {
                        // Returning on the first output in use disables the dropdown, since
                        // changing the method would break the children that read its outputs.
                        inUseVariableMessage = "Method cannot be changed because one or more action variables are used in a child action";
                        return false;
                    }
                }
            }
            return true;
        }
    }
}

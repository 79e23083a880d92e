using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Popups;
using Pelvevan.Core;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Blazor.Editor.Models;
using Pelvevan.Blazor.Editor.Services;
using Pelvevan.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Pelvevan.Blazor.Editor.Components.General
{
    /// <summary>
    /// Component for editing and assigning values to method variables for the Blazor Editor.
    /// </summary>
    public partial class MethodCallerActionPopupComponent : PelvevanSolutionComponentBase
    {
        private List<ActionVariableMeta> ReturnList;

        private string methodActionName; // This field holds the name of the selected method action.
        private MethodCallerAction draftMethodCallerAction;
        private string validationMessage;

        [Microsoft.AspNetCore.Components.Parameter]
        public bool ReturnAllVariables { get; set; }

        [Microsoft.AspNetCore.Components.Parameter]
        public MethodCallerAction MethodCallerAction { get; set; }

        /// <summary>
        /// Gets or sets the return type for the method variable.
        /// </summary>
        [Microsoft.AspNetCore.Components.Parameter]
        public List<ActionVariableTypes?> ReturnTypes { get; set; } = new() { ActionVariableTypes.Any };

        [Microsoft.AspNetCore.Components.Parameter]
        public RenderFragment<MethodCallerEditorContext> EditorContent { get; set; }

        /// <summary>
        /// Gets or sets the BusinessEntityEditModel object associated with the form.
        /// </summary>
        [Microsoft.AspNetCore.Components.Parameter]
        public BusinessEntityEditModel BSE { get; set; }

        [Microsoft.AspNetCore.Components.Parameter]
        public bool IsBusinessEntityList { get; set; }

        [Microsoft.AspNetCore.Components.Parameter]
        public string SourceAction { get; set; }

        [Microsoft.AspNetCore.Components.Parameter]
        public EventCallback<MethodAction> OnMethodActionSelect { get; set; }

        [Microsoft.AspNetCore.Components.Parameter]
        public string ButtonCss { get; set; }

        [Microsoft.AspNetCore.Components.Parameter]
        public bool ShowClearButton { get; set; } = false;

        [Microsoft.AspNetCore.Components.Parameter]
        public string ButtonLabel { get; set; } = "Select";

        [Inject] private SfDialogService dialogService { get; set; }

        [Inject] private ISolutionService solutionService { get; set; }

        [Inject] private IActionService actionService { get; set; }

        [Inject] private JsonSerializerSettings jsonSerializerSettings { get; set; }

        private bool showEditPopup = false; // Controls whether the edit popup is shown.
        private string returnValue = "";

        /// <summary>
        /// While the popup is open all edits go to the draft; outside it (and after save or cancel
        /// clears the draft) they fall back to the bound parameter.
        /// </summary>
        private MethodCallerAction EditingMethodCallerAction => draftMethodCallerAction ?? MethodCallerAction;

        private bool CanSave => string.IsNullOrEmpty(validationMessage);

        /// <summary>
        /// Creates a new MethodCallerEditorContext instance initialized with the current MethodCallerAction, and event callback for
        /// method selection, form fields, and return types.
        /// </summary>
        /// <returns>The new MethodCallerEditorContext.</returns>
        private MethodCallerEditorContext CreateEditorContext()
        {
            var returnVariableContext = new MethodCallerEditorContext
            {
                MethodCallerAction = EditingMethodCallerAction,
                IsBaseMethodCaller = true,
                OnMethodActionSelect = EventCallback.Factory.Create<MethodAction>(this, MethodSelected),
                MethodTypes = ReturnTypes,
            };

            return returnVariableContext;
        }

        /// <summary>
        /// Called when the parameters of the component are set.
        /// Sets the method action name and the return list of the selected method.
        /// Also creates a new BusinessEntityEditModel object if it is null and adds the business entity local variable.
        /// </summary>
        protected override void OnParametersSet()
        {
            // A null ReturnTypes means no type filter in the filtering code below, and the markup
            // lists every return variable.
            if (ReturnAllVariables)
            {
                // If all variables are allowed, set the return types to null.
                ReturnTypes = null;
            }

            if (MethodCallerAction == null)
            {
                // Guarantees a non-null action, since the markup reads MethodId and DisplayName
                // without null checks.
                MethodCallerAction = new();
            }

            if (!string.IsNullOrEmpty(MethodCallerAction.MethodId))
            {
                var solutionConfigurations = solutionService.GetSolutionConfigurations(Solution);
                var method = solutionConfigurations.Actions.FirstOrDefault(a => a.ActionId == MethodCallerAction.MethodId);

                if (method != null)
                {
                    methodActionName = method.Name;
                }
            }

            // Without a business entity a placeholder named "default" is created, so a local
            // business entity variable is still added below.
            if (BSE == null)
            {
                BSE = new()
                {
                    Name = "default"
                };
            }
            else
            {
                // The return list and the selected return are only preloaded here when a business
                // entity was supplied; OpenPopup reloads them from the draft in every case.
                if (!string.IsNullOrEmpty(MethodCallerAction.MethodId))
                {
                    var solutionConfigurations = solutionService.GetSolutionConfigurations(Solution);
                    var method = solutionConfigurations.Actions.FirstOrDefault(a => a.ActionId == MethodCallerAction.MethodId);
                    if (method is MethodAction methodAction)
                    {
                        ReturnList = methodAction.ReturnVariablesMeta.ToList();

                        if (ReturnTypes != null)
                        {
                            // Keep only the return variables of the allowed types.
                            ReturnList = ReturnList.Where(rv => ReturnTypes.Contains(rv.Type)).ToList();
                        }

                        // Use the return variable marked as main value as the selected return.
                        var Value = ReturnList.FirstOrDefault(av => av.MainValue);
                        if (Value != null)
                        {
                            returnValue = Value.ID;
                        }
                    }
                }
            }

            if (BSE != null)
            {
                if (!IsBusinessEntityList)
                {
                    // Skipped when a variable with this source already exists, so repeated
                    // parameter sets do not add duplicates.
                    if (!MethodCallerAction.LocalVariablesMeta.Any(av => av.Source == "BusinessEntity:" + SourceAction))
                    {
                           MethodCallerAction.LocalVariablesMeta.Add(new ActionVariableMeta
                            {
                                ID = BSE.Name + ":"+ SourceAction,
                                Type = ActionVariableTypes.BusinessEntity,
                                BusinessEntityName = BSE.Name,
                                Variable = "BusinessEntityVariable",
                                Name = BSE.Name,
                                Source = "BusinessEntity:" + SourceAction,
                                SourceAction = "BusinessEntity:" + SourceAction
                            });
                    }
                    
                }
                else
                {
                    // Same duplicate guard as above, for the list form; its Source prefix differs,
                    // so a single and a list variable for one SourceAction can both exist.
                    if (!MethodCallerAction.LocalVariablesMeta.Any(av => av.Source == "BusinessEntityList:" + SourceAction))
                    {
                        MethodCallerAction.LocalVariablesMeta.Add(new ActionVariableMeta
                        {
                            ID = BSE.Name + ":" + SourceAction,
                            Type = ActionVariableTypes.BusinessEntityList,
                            BusinessEntityName = BSE.Name,
                            Variable = "BusinessEntityVariable",
                            Name = BSE.Name + "List",
                            Source = "BusinessEntityList:" + SourceAction,
                            SourceAction = "BusinessEntityList:" + SourceAction
                        });
                    }                        
                }
            }
        }

        /// <summary>
        /// Set the selected method action in the drafted edit action.
        /// </summary>
        /// <param name="action">The selected method action</param>
        private void MethodSelected(MethodAction action)
        {
            // This local shadows the field of the same name; it aliases whichever object
            // EditingMethodCallerAction returns, so the field itself is never assigned here.
            var draftMethodCallerAction = EditingMethodCallerAction;
            draftMethodCallerAction.MethodId = action.ActionId;
            draftMethodCallerAction.IsActive = true;
            // Cloned so that setting MainValue on these entries does not change the return
            // metadata held by the selected MethodAction.
            draftMethodCallerAction.ReturnParameters = CloneReturnParameters(action.ReturnVariablesMeta);

            // A method with any return parameters is set to wait for completion, so its return
            // values exist when the caller reads them.
            if (draftMethodCallerAction.ReturnParameters.Count > 0)
            {
                draftMethodCallerAction.WaitForCompletion = true;
            }
            // Build the return list from the return parameters.
            ReturnList = draftMethodCallerAction.ReturnParameters.ToList();
            if (ReturnTypes != null)
            {
                // Keep only the return variables of the allowed types.
                ReturnList = ReturnList.Where(rv => ReturnTypes.Contains(rv.Type)).ToList();
            }

            // With exactly one allowed return there is nothing to pick, so it becomes the main
            // value at once; with zero or several, MainValue flags are left as cloned.
            if (ReturnList.Count == 1)
            {
                // Mark the only allowed return variable as the main value.
                foreach (var variable in draftMethodCallerAction.ReturnParameters)
                {
                    // Reference comparison works because ReturnList was built from the same cloned
                    // objects, only filtered.
                    if (variable == ReturnList.First())
                    {
                        variable.MainValue = true;
                    }
                    else
                    {
                        variable.MainValue = false;
                    }
                }
            }

            methodActionName = action.Name; // Update the method action name with the selected method action.
            // Cleared so the dropdown starts with no choice; ReturnSelect or the single-return
            // rule above decides the main value.
            returnValue = "";
            UpdateValidationMessage();
        }

        /// <summary>
        /// Select the return variable to assign the value to.
        /// </summary>
        /// <param name="args">The return variable meta value</param>
        private void ReturnSelect(Syncfusion.Blazor.DropDowns.SelectEventArgs<ActionVariableMeta> args)
        {
            var draftMethodCallerAction = EditingMethodCallerAction;
            foreach (var variable in draftMethodCallerAction.ReturnParameters)
            {
                // Matches by Name while returnValue stores the ID, so return parameters are
                // expected to have unique names.
                if (variable.Name == args.ItemData.Name)
                {
                    variable.MainValue = true;
                }
                else
                {
                    variable.MainValue = false;
                }
            }

            returnValue = args.ItemData.ID;
            UpdateValidationMessage();
        }

        /// <summary>
        /// Opens the edit popup with the current edit action.
        /// </summary>
        private async Task OpenPopup()
        {
            // Deep copy through a JSON round trip, so edits made in the popup reach the bound
            // MethodCallerAction only on save; cancel just drops the copy.
            // The app's settings carry the type names of the interface-typed members; the steps
            // after the caller are left out, as the popup does not edit them.
            draftMethodCallerAction = WithoutNextSteps(MethodCallerAction).ToObject<MethodCallerAction>(JsonSerializer.Create(jsonSerializerSettings));

            var selectedMethod = GetSelectedMethod(draftMethodCallerAction);
            // The prompt appears only when a method is selected, still exists in the solution and
            // its inputs differ from the stored ones; declining keeps the stored inputs as they
            // are.
            if (selectedMethod != null && !MethodCallerContractSynchronizer.InputsAreCurrent(draftMethodCallerAction, selectedMethod))
            {
                // Falls back to the name stored on the caller when the method action has no name.
                var methodName = selectedMethod.Name ?? draftMethodCallerAction.MethodName;
                var reload = await dialogService.ConfirmAsync(
                    $"Method \"{methodName}\" has changed. Do you want to reload its input parameters?",
                    "Method inputs changed");

                if (reload)
                {
                    MethodCallerContractSynchronizer.ReloadInputs(draftMethodCallerAction, selectedMethod);
                }
            }

            LoadReturnList(draftMethodCallerAction);
            // Reset before recomputing so an error left from an earlier session does not stay when
            // the validation rule no longer applies.
            validationMessage = "";
            UpdateValidationMessage();
            showEditPopup = true;
        }

        /// <summary>
        /// Saves the edit action and closes the popup.
        /// </summary>
        private async Task SavePopup()
        {
            // Recomputed right before saving because the draft may have changed since the last
            // selection event.
            UpdateValidationMessage();

            if (!CanSave)
            {
                return;
            }

            // Writes the draft back into the existing instance instead of replacing it, so the
            // parent keeps its reference and sees the saved values.
            // The steps after the caller are left out, so the graph keeps its own step objects.
            using (var reader = WithoutNextSteps(draftMethodCallerAction).CreateReader())
            {
                JsonSerializer.Create(jsonSerializerSettings).Populate(reader, MethodCallerAction);
            }

            var selectedMethod = solutionService.GetSolutionConfigurations(Solution).Actions
                .OfType<MethodAction>()
                .FirstOrDefault(action => action.ActionId == MethodCallerAction.MethodId);

            if (selectedMethod != null)
            {
                // Notifies the parent only when the saved MethodId still resolves to a method
                // action in the solution.
                await OnMethodActionSelect.InvokeAsync(selectedMethod);
            }

            draftMethodCallerAction = null;
            showEditPopup = false;
        }

        /// <summary>
        /// Cancels the edit and closes the popup.
        /// </summary>
        private void CancelPopup()
        {
            // Also called from the dialog's OnClose event, so closing by the icon or Escape
            // discards the draft just as Cancel does.
            draftMethodCallerAction = null;
            validationMessage = "";
            showEditPopup = false;
        }

        /// <summary>
        /// Clears the method action and variables from the method caller action.
        /// </summary>
        private void ClearMethod()
        {
            // Acts directly on the bound action, not on a draft, so clearing takes effect
            // immediately without a save.
            MethodCallerAction.MethodId = null;
            MethodCallerAction.MethodName = null;
            MethodCallerAction.IsActive = false;
            MethodCallerAction.RequiredParameters = new();
            MethodCallerAction.ReturnParameters = new();
            ReturnList = new();
            returnValue = "";
            methodActionName = null;
        }

        private void LoadReturnList(MethodCallerAction methodCallerAction)
        {
            // A null ReturnParameters yields an empty list, so the markup shows no return section.
            ReturnList = methodCallerAction.ReturnParameters?.ToList() ?? new List<ActionVariableMeta>();

            if (ReturnTypes != null)
            {
                ReturnList = ReturnList
                    .Where(returnVariable => ReturnTypes.Contains(returnVariable.Type))
                    .ToList();
            }

            var selectedReturn = ReturnList.FirstOrDefault(returnVariable => returnVariable.MainValue);
            // Empty when none of the filtered returns is marked as main, leaving the dropdown with
            // no selection.
            returnValue = selectedReturn?.ID ?? "";
        }

        /// <summary>
        /// Validation runs only for a restricted popup whose sole allowed type is Boolean and whose
        /// action is active; every other case leaves the message empty, which allows saving.
        /// </summary>
        private void UpdateValidationMessage()
        {
            validationMessage = "";

            if (ReturnAllVariables ||
                !EditingMethodCallerAction.IsActive ||
                ReturnTypes == null ||
                ReturnTypes.Count != 1 ||
                ReturnTypes[0] != ActionVariableTypes.Boolean)
            {
                return;
            }

            var result = new PelvevanActionResult();
            UserAction.ValidateBooleanMethodCaller(
                result,
                EditingMethodCallerAction,
                "Method return value",
                EditingMethodCallerAction.ReturnParameters);

            var error = result.Errors.FirstOrDefault();
            if (error != null)
            {
                validationMessage = error.Message;
            }
        }

        private JObject WithoutNextSteps(MethodCallerAction methodCallerAction)
        {
            var json = JObject.FromObject(methodCallerAction, JsonSerializer.Create(jsonSerializerSettings));
            json.Remove(nameof(MethodCallerAction.Action));
            return json;
        }

        private List<ActionVariableMeta> CloneReturnParameters(IEnumerable<ActionVariableMeta> returnParameters)
        {
            var serialized = JsonConvert.SerializeObject(returnParameters);
            var clone = JsonConvert.DeserializeObject<List<ActionVariableMeta>>(serialized);
            // A JSON "null" deserializes to null; an empty list is returned instead so callers can
            // use Count safely.
            return clone ?? new();
        }

        private MethodAction GetSelectedMethod(MethodCallerAction methodCallerAction)
        {
            // Handles both a null caller and one with no method chosen.
            if (string.IsNullOrEmpty(methodCallerAction?.MethodId))
            {
                return null;
            }

            return solutionService.GetSolutionConfigurations(Solution).Actions
                .OfType<MethodAction>()
                .FirstOrDefault(action => action.ActionId == methodCallerAction.MethodId);
        }
    }
}

/*
 * Edits an update-entity action: two switches bound to its notification and error suppression
 * flags, a controller dropdown that picks the target entity, and, once an entity is resolved, an
 * identifier selector and an update-parameter editor. OnInitialized resolves the entity from the
 * stored target name and OnParametersSet re-resolves it from the controller list, so the editors
 * can render for an action that was loaded already targeted. SelectSource handles a dropdown pick:
 * it records the new target and clears update parameters that belonged to a previous entity.
 * CanChangeTarget and HasDraft are evaluated on every render to lock the dropdown and set its
 * placeholder text.
 */
using System;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Models;
using System.Data;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Blazor.Editor.Components.General.Dropdowns;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Popups;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Services.EditorServices;
using Pelvevan.Models.EditModel.Controller;
using Pelvevan.Models.Actions;
using System.Linq;

namespace Pelvevan.Blazor.Editor.Components.Actions.UpdateActions;



public class UpdateActionEditComponent : PelvevanSolutionComponentBase
{
    [Parameter]
    public UpdateEntityAction UpdateAction { get; set; }
    [Inject] public IBusinessEntityEditService BusinessEntityEs { get; set; }
    [Inject] private IPelvevanControllerEditService controllerService { get; set; }
    [Inject] private SfDialogService dialogService { get; set; }
    /// <summary>
    /// Entity whose fields feed the identifier and parameter editors; while it is null,
    /// BuildRenderTree omits both of those cards.
    /// </summary>
    BusinessEntityEditModel SelectedSource;
    bool hasConfirmationOnChange = false;

    /// <summary>
    /// Sequence numbers are fixed per source position so the renderer can diff successive trees;
    /// the conditional block uses its own range (53 to 72), so the elements before it keep the same
    /// numbers whether or not it renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "edit-card");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "row-flex");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "card-group w-50");
        builder.AddMarkupContent(6, "<div class=\"card-header \"><div><label></label></div></div>\n            ");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "card-element");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "d-flex");
        builder.AddMarkupContent(11, "<div class=\"me-3\">Suppress Notification </div>\n                    ");
        builder.OpenElement(12, "div");
        builder.OpenComponent<SfSwitch<bool>>(13);
        builder.AddComponentParameter(14, "Checked", UpdateAction.SuppressNotification);
        // Writes straight into the action model, so the toggle changes the bound action object
        // itself rather than a copy held by this component.
        builder.AddComponentParameter(15, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => UpdateAction.SuppressNotification = value));
        builder.AddComponentParameter(16, "CheckedExpression", (Expression<Func<bool>>)(() => UpdateAction.SuppressNotification));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(17, "\n        ");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "card-group w-50");
        builder.AddMarkupContent(20, "<div class=\"card-header \"><div><label></label></div></div>\n            ");
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "card-element");
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "d-flex");
        builder.AddMarkupContent(25, "<div class=\"me-3\">Suppress Error </div>\n                    ");
        builder.OpenElement(26, "div");
        builder.OpenComponent<SfSwitch<bool>>(27);
        builder.AddComponentParameter(28, "Checked", UpdateAction.SuppressError);
        builder.AddComponentParameter(29, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => UpdateAction.SuppressError = value));
        builder.AddComponentParameter(30, "CheckedExpression", (Expression<Func<bool>>)(() => UpdateAction.SuppressError));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(31, "\n\n\n");
        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "edit-card");
        builder.AddMarkupContent(34, "<div class=\"card-header\"><div><label>Business Controller: </label></div></div>\n    ");
        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "card-element");
        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "d-flex w-50");
        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "style", "width:30%;");
        builder.AddContent(41, "Source ");
        builder.AddContent(42, UpdateAction.TargetName);
        builder.CloseElement();
        builder.AddMarkupContent(43, "\n            ");
        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "style", "width:70%;");
        // Carries the message CanChangeTarget stores in inUseVariable, explaining to the user why
        // the dropdown is locked.
        builder.AddAttribute(46, "title", inUseVariable);
        builder.OpenComponent<ControllerDropDownComponent>(47);
        // Evaluated on each render, so the lock follows the current variable usage; the call also
        // updates inUseVariable as a side effect.
        builder.AddComponentParameter(48, "Enabled", CanChangeTarget());
        // Depends on UpdateParameters being non-null, which OnParametersSet guarantees before the
        // first render.
        builder.AddComponentParameter(49, "PlaceHolder", HasDraft() ? "Cant change if update parameters are used!" : "");
        // The dropdown reports the chosen entity here, and SelectSource decides whether parameters
        // are reset; ValueChanged separately keeps TargetName in step with the displayed value.
        builder.AddComponentParameter(50, "OnBusinessEntitySelect", EventCallback.Factory.Create<BusinessEntityEditModel>(this, SelectSource));
        builder.AddComponentParameter(51, "Value", UpdateAction.TargetName);
        builder.AddComponentParameter(52, "ValueChanged", EventCallback.Factory.Create<string>(this, value => UpdateAction.TargetName = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        if (SelectedSource != null)
        {
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "edit-card");
            builder.AddMarkupContent(55, "<div class=\"card-header\"><label>\n                Target Identifier :\n            </label></div>");
            // An action loaded without an identifier shows only the header until SelectSource
            // creates one.
            if (UpdateAction.TargetIdentifier != null)
            {
                builder.OpenElement(56, "div");
                builder.AddAttribute(57, "class", "card-element");
                builder.OpenComponent<ParameterValueSelector>(58);
                builder.AddComponentParameter(59, "Parameter", UpdateAction.TargetIdentifier);
                builder.AddComponentParameter(60, "ValueContainerWidth", "100%");
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "edit-card");
            builder.AddMarkupContent(63, "<div class=\"card-header\"><label>\n                Update Parameters :\n            </label></div>");
            if (UpdateAction.UpdateParameters != null)
            {
                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "card-element");
                builder.OpenComponent<BusinessEntityParameterInputComponent>(66);
                // Re-rendering after an add or remove lets HasDraft and CanChangeTarget recompute,
                // so the dropdown lock and placeholder reflect the new parameter list.
                builder.AddComponentParameter(67, "OnAdd", EventCallback.Factory.Create(this, StateHasChanged));
                builder.AddComponentParameter(68, "OnRemove", EventCallback.Factory.Create(this, StateHasChanged));
                builder.AddComponentParameter(69, "BSE", SelectedSource);
                builder.AddComponentParameter(70, "Parameters", UpdateAction.UpdateParameters);
                builder.AddComponentParameter(71, "IsRequiredSeperate", false);
                builder.AddComponentParameter(72, "Action", (IAction)UpdateAction);
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Resolves the entity through the edit service only when a target name is stored; an empty
    /// name leaves SelectedSource null and the editors hidden until a pick is made.
    /// </summary>
    protected override void OnInitialized()
    {
        if (!string.IsNullOrEmpty(UpdateAction.TargetName))
        {
            SelectedSource = BusinessEntityEs.Get(Solution, UpdateAction.TargetName);
        }
    }

    /// <summary>
    /// Runs after OnInitialized and again whenever the parent supplies parameters, so both the
    /// parameter list and the entity lookup are refreshed on every parent update.
    /// </summary>
    protected override void OnParametersSet()
    {
        // Guarantees a list exists so HasDraft and the parameter editor never read a null
        // UpdateParameters.
        if (UpdateAction.UpdateParameters == null)
            UpdateAction.UpdateParameters = new PelvevanParameters();
        if(!string.IsNullOrEmpty(UpdateAction.TargetName))
        {
            var controllers = controllerService.GetControllersList(Solution);
            // Takes the first controller whose entity name matches; if none matches,
            // SelectedSource keeps whatever OnInitialized found.
            var targetController = controllers.FirstOrDefault(x => x.PelvevanBusinessEntity.BusinessEntityName == UpdateAction.TargetName);
            if (targetController != null)
            {
                SelectedSource = targetController.PelvevanBusinessEntity.BusinessEntity;
            }

        }
    }
    /// <summary>
    /// Handles a pick from the controller dropdown; choosing the entity that is already selected
    /// does nothing, so parameters survive re-selecting the same item.
    /// </summary>
    private void SelectSource(BusinessEntityEditModel businessEntityModel)
    {
   
        if (SelectedSource == null || SelectedSource.Name != businessEntityModel.Name)
        {
            // With an entity already shown, any change counts as a real switch; for example, going
            // from Order to Customer clears the flag so the parameters are reset below.
            if (SelectedSource != null)
                sourceInitial = false;
            SelectedSource = businessEntityModel; ;
            UpdateAction.TargetName = businessEntityModel.Name;
            if (UpdateAction.TargetIdentifier == null)
                UpdateAction.TargetIdentifier = new PelvevanParameter();
            if (UpdateAction.UpdateParameters == null)
                UpdateAction.UpdateParameters = new PelvevanParameters();

            // A first selection with no entity resolved keeps loaded parameters; any change away from
            // a previous entity resets them, since they referred to the old entity's fields.
            if (!sourceInitial)
            {
                UpdateAction.UpdateParameters= new PelvevanParameters();
            }
            sourceInitial = false;
        }
       
    }
    /// <summary>
    /// True until the first effective selection; while it is true, SelectSource keeps parameters
    /// that were loaded with the action.
    /// </summary>
    private bool sourceInitial = true;

    /// <summary>
    /// Tooltip text; empty when the target may change.
    /// </summary>
    string inUseVariable = "";
    /// <summary>
    /// Blocks retargeting while any variable this action exports is referenced elsewhere, since
    /// changing the entity would leave those references pointing at fields it no longer has.
    /// </summary>
    private bool CanChangeTarget()
    {
        // ActionName and ActionDescription are left out, so usage of those two never locks the
        // dropdown.
        var outgoingVariables = UpdateAction.OutgoingCascadedVariablesMeta.Where(x=> x.LocalName != "ActionName" && x.LocalName != "ActionDescription");
        foreach (var variable in outgoingVariables)
        {
            // A variable counts as in use if it is matched by name or by ID; the first variable
            // with any matches returns false at once.
            var inUseLogs = UpdateAction.VariableNameIsInUse(variable.VariableName).Concat(UpdateAction.VariableIdInUse(variable.ID)).ToList();
  
            if (inUseLogs != null && inUseLogs.Count > 0)
            {
                inUseVariable = "There are variables in use and cannot change the lookup!";
                return false;
            }
        }
        inUseVariable = "";
        return true;
    }

    /// <summary>
    /// True when at least one parameter has a non-empty value; for example, values of null, "" and
    /// "5" give true, while an empty list gives false.
    /// </summary>
    private bool HasDraft()
    {
        return UpdateAction.UpdateParameters.Parameters.Any(x => !string.IsNullOrEmpty(x.Value));
    }
}

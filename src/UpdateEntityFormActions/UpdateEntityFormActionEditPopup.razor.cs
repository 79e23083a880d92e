/*
 * Edits an update-entity form action with the same layout as the plain update editor: suppression
 * switches, a controller dropdown for the target entity, and identifier and parameter editors that
 * appear once an entity is resolved. OnInitialized resolves the entity from the stored target name
 * and records whether that lookup succeeded in sourceInitial. SelectSource reads that flag to
 * decide whether a pick keeps the loaded parameters or clears them. CanChangeTarget and HasDraft
 * run during each render to lock the dropdown and set its placeholder.
 */
using System;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Data;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Services.EditorServices;
using Pelvevan.Blazor.Editor.Components.General.Dropdowns;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Popups;
using Pelvevan.Models.Actions;
using System.Linq;

namespace Pelvevan.Blazor.Editor.Components.Actions.UpdateEntityFormActions;



public class UpdateEntityFormActionEditPopup : PelvevanSolutionComponentBase
{
    [Parameter]
    public UpdateEntityFormAction UpdateEntityFormAction { get; set; }
    [Inject] public IBusinessEntityEditService BusinessEntityEs { get; set; }
    /// <summary>
    /// Entity driving the identifier and parameter editors; null hides both cards. Unlike the plain
    /// update editor, only OnInitialized and SelectSource set it.
    /// </summary>
    BusinessEntityEditModel SelectedSource;

    /// <summary>
    /// Sequence numbers stay fixed per source position so the renderer can diff trees; the
    /// conditional section keeps its own range so the unconditional elements keep their numbers.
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
        builder.AddComponentParameter(14, "Checked", UpdateEntityFormAction.SuppressNotification);
        // Updates the action model directly when the switch is toggled.
        builder.AddComponentParameter(15, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => UpdateEntityFormAction.SuppressNotification = value));
        builder.AddComponentParameter(16, "CheckedExpression", (Expression<Func<bool>>)(() => UpdateEntityFormAction.SuppressNotification));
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
        builder.AddComponentParameter(28, "Checked", UpdateEntityFormAction.SuppressError);
        builder.AddComponentParameter(29, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => UpdateEntityFormAction.SuppressError = value));
        builder.AddComponentParameter(30, "CheckedExpression", (Expression<Func<bool>>)(() => UpdateEntityFormAction.SuppressError));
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
        builder.AddMarkupContent(34, "<div class=\"card-header\"><div><label>Business Controller:</label></div></div>\n    ");
        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "card-element");
        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "d-flex w-50");
        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "style", "width:30%;");
        builder.AddContent(41, "Source ");
        builder.AddContent(42, UpdateEntityFormAction.TargetName);
        builder.CloseElement();
        builder.AddMarkupContent(43, "\n            ");
        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "style", "width:70%;");
        // Shows the message CanChangeTarget keeps in inUseVariable, so the user can see why the
        // dropdown is disabled.
        builder.AddAttribute(46, "title", inUseVariable);
        builder.OpenComponent<ControllerDropDownComponent>(47);
        // Recomputed each render, so adding or removing usages of exported variables changes the
        // lock on the next render.
        builder.AddComponentParameter(48, "Enabled", CanChangeTarget());
        // Requires a non-null UpdateParameters, which OnParametersSet ensures before the first
        // render.
        builder.AddComponentParameter(49, "PlaceHolder", HasDraft() ? "Cant change if update parameters are used!" : "");
        // SelectSource handles the entity pick and parameter reset, while ValueChanged keeps
        // TargetName matching the dropdown text.
        builder.AddComponentParameter(50, "OnBusinessEntitySelect", EventCallback.Factory.Create<BusinessEntityEditModel>(this, SelectSource));
        builder.AddComponentParameter(51, "Value", UpdateEntityFormAction.TargetName);
        builder.AddComponentParameter(52, "ValueChanged", EventCallback.Factory.Create<string>(this, value => UpdateEntityFormAction.TargetName = value));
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
            // Only an action that already has an identifier, or has been through SelectSource,
            // shows the selector.
            if (UpdateEntityFormAction.TargetIdentifier != null)
            {
                builder.OpenElement(56, "div");
                builder.AddAttribute(57, "class", "card-element");
                builder.OpenComponent<ParameterValueSelector>(58);
                builder.AddComponentParameter(59, "Parameter", UpdateEntityFormAction.TargetIdentifier);
                builder.AddComponentParameter(60, "ValueContainerWidth", "100%");
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "edit-card");
            builder.AddMarkupContent(63, "<div class=\"card-header\"><label>\n                Update Parameters :\n            </label></div>");
            if (UpdateEntityFormAction.UpdateParameters != null)
            {
                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "card-element");
                builder.OpenComponent<BusinessEntityParameterInputComponent>(66);
                // Triggering a render after changes to the list refreshes the placeholder and the
                // dropdown lock.
                builder.AddComponentParameter(67, "OnAdd", EventCallback.Factory.Create(this, StateHasChanged));
                builder.AddComponentParameter(68, "OnRemove", EventCallback.Factory.Create(this, StateHasChanged));
                builder.AddComponentParameter(69, "BSE", SelectedSource);
                builder.AddComponentParameter(70, "Parameters", UpdateEntityFormAction.UpdateParameters);
                builder.AddComponentParameter(71, "IsRequiredSeperate", false);
                builder.AddComponentParameter(72, "Action", (IAction)UpdateEntityFormAction);
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }

    /// <summary>
    /// An entity found at load means any later pick is a genuine switch; for example, with Order
    /// resolved, sourceInitial becomes false, so choosing Customer clears the parameters.
    /// </summary>
    protected override void OnInitialized()
    {
        if (!string.IsNullOrEmpty(UpdateEntityFormAction.TargetName))
        {
            SelectedSource = BusinessEntityEs.Get(Solution, UpdateEntityFormAction.TargetName);
            // If the stored name no longer resolves, the flag stays true, so the first pick keeps
            // the loaded parameters and only later picks clear them.
            sourceInitial = SelectedSource == null;
        }
    }

    protected override void OnParametersSet()
    {
        // Runs before the first render and on each parent update, so HasDraft and the parameter
        // editor always see a list.
        if (UpdateEntityFormAction.UpdateParameters == null)
            UpdateEntityFormAction.UpdateParameters = new PelvevanParameters();
    }
    /// <summary>
    /// Re-selecting the current entity is ignored; a different entity becomes the target and gets
    /// an identifier and a parameter list if either is missing.
    /// </summary>
    private void SelectSource(BusinessEntityEditModel businessEntityModel)
    {
        if (SelectedSource == null || SelectedSource.Name != businessEntityModel.Name)
        {
            SelectedSource = businessEntityModel;
            UpdateEntityFormAction.TargetName = businessEntityModel.Name;
            if (UpdateEntityFormAction.TargetIdentifier == null)
                UpdateEntityFormAction.TargetIdentifier = new PelvevanParameter();
            if (UpdateEntityFormAction.UpdateParameters == null)
                UpdateEntityFormAction.UpdateParameters = new PelvevanParameters();

            // Parameters name fields of the previous entity, so they are dropped unless this is
            // the first pick after a load whose target did not resolve.
            if (!sourceInitial)
            {
                UpdateEntityFormAction.UpdateParameters = new PelvevanParameters();
            }
            sourceInitial = false;
        }

    }
    /// <summary>
    /// Starts true so that, when no target name is stored, the first selection keeps the existing
    /// parameters.
    /// </summary>
    private bool sourceInitial = true;

    /// <summary>
    /// Tooltip for the dropdown; set by CanChangeTarget and empty when retargeting is allowed.
    /// </summary>
    string inUseVariable = "";
    /// <summary>
    /// Forbids retargeting while another part of the solution references a variable this action
    /// exports, since those references depend on the current entity's fields.
    /// </summary>
    private bool CanChangeTarget()
    {
        // ActionName and ActionDescription never count toward the lock.
        var outgoingVariables = UpdateEntityFormAction.OutgoingCascadedVariablesMeta.Where(x => x.LocalName != "ActionName" && x.LocalName != "ActionDescription");
        foreach (var variable in outgoingVariables)
        {
            // Name matches and ID matches are combined; the first variable with any match stops
            // the loop and returns false.
            var inUseLogs = UpdateEntityFormAction.VariableNameIsInUse(variable.VariableName).Concat(UpdateEntityFormAction.VariableIdInUse(variable.ID)).ToList();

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
    /// True if any update parameter has a non-empty value; for example, values of null and "x" give
    /// true, and an empty list gives false.
    /// </summary>
    private bool HasDraft()
    {
        return UpdateEntityFormAction.UpdateParameters.Parameters.Any(x => !string.IsNullOrEmpty(x.Value));
    }
}

/*
 * Edits a GetEntityAction. OnInitialized resolves the action's stored target name to a source
 * entity, and OnParametersSet loads the controller list and mirrors the included sub-controller
 * ids into selectedSubList. Picking a different source entity resets the included sub-controllers
 * and, except on the first pick, the where constraints. The sub-controller choices come from the
 * controller whose business entity matches the selected source, and CanChangeTarget refuses a
 * target change while outgoing variables are still referenced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Pelvevan.Blazor.Editor.Components.General;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services.EditorServices;
using Syncfusion.Blazor.Popups;

namespace Pelvevan.Blazor.Editor.Components.Actions.GetEntityActions;

public partial class GetEntityActionEditComponent
{
    [Parameter] public GetEntityAction GetEntityAction { get; set; }
    [Inject] public IBusinessEntityEditService BusinessEntityEs { get; set; }
    [Inject] private IPelvevanControllerEditService controllerService { get; set; }

    BusinessEntityEditModel SelectedSource = null;
    private List<Pelvevan.Models.EditModel.Controller.BusinessControllerEditModel> controllerList;

    /// <summary>
    /// Becomes false once a stored target resolves or a source is picked, so if the stored target
    /// is not found, the first pick keeps existing where constraints.
    /// </summary>
    bool sourceInitial = true;
    List<string> selectedSubList;
    
    protected override void OnParametersSet()
    {
        selectedSubList = new List<string>();
        // Loaded only once and reused on later parameter sets.
        if (this.controllerList == null)
        controllerList = controllerService.GetControllersList(Solution);

        // Rebuilt from the dictionary keys each time, so the selection shown always matches the
        // action's stored sub-controllers.
        if (GetEntityAction.IncludedSubControllers != null && GetEntityAction.IncludedSubControllers.Count > 0)
        {
            selectedSubList = new List<string>();

            foreach (var item in GetEntityAction.IncludedSubControllers)
            {
                selectedSubList.Add(item.Key);
            }
        }
    }

    protected override void OnInitialized()
    {
        if (!String.IsNullOrEmpty(GetEntityAction.TargetName))
        {
            SelectedSource = BusinessEntityEs.Get(Solution, GetEntityAction.TargetName);
            sourceInitial = SelectedSource == null;
        }
    }

    void SelectSource(BusinessEntityEditModel businessEntityModel)
    {
        // Entities are compared by Name, so choosing the current source again only re-renders.
        if (SelectedSource == null || SelectedSource.Name != businessEntityModel.Name)
        {
            // Sub-controllers from the previous source do not apply to the new one.
            GetEntityAction.IncludedSubControllers = new Dictionary<string, string>();

            SelectedSource = businessEntityModel;
            GetEntityAction.WhereConstraints ??= new ();

            if (!sourceInitial)
            {
                GetEntityAction.WhereConstraints = new(); 
            }

            sourceInitial = false;
        }

        StateHasChanged();
    }

    void SelectController(Syncfusion.Blazor.DropDowns.SelectEventArgs<Pelvevan.Models.EditModel.Controller.SubController> args)
    {
        // Dictionary.Add throws if this id is already included.
        GetEntityAction.IncludedSubControllers.Add(args.ItemData.Id, args.ItemData.UiName);
    }
    void RemoveController(Syncfusion.Blazor.DropDowns.RemoveEventArgs<Pelvevan.Models.EditModel.Controller.SubController> args)
    {
        string id = args.ItemData.Id;
        GetEntityAction.IncludedSubControllers.Remove(id);
        // Keeps the selection list in step with the action's dictionary.
        selectedSubList.Remove(args.ItemData.Id);
    }
    string inUseVariable = "";

    private bool CanChangeTarget()
    {
        // ActionName and ActionDescription are skipped, so their use never blocks a change.
        var outGoingVariable = GetEntityAction.OutgoingCascadedVariablesMeta.Where(x => x.LocalName != "ActionName" && x.LocalName != "ActionDescription")
            .ToList();

        foreach (var variableUsage in outGoingVariable)
        {
            // A variable counts as used if it matches by name or by id; the first such variable
            // returns false and sets the message.
            var variablesInUse = GetEntityAction.VariableNameIsInUse(variableUsage.VariableName).Concat(GetEntityAction.VariableIdInUse(variableUsage.ID)).ToList();

            if (variablesInUse != null && variablesInUse.Count > 0)
            {
                inUseVariable = "There are variables in use and cannot change the lookup!";

                return false;
            }
        }

        inUseVariable = "";

        return true;
    }

    private List<Pelvevan.Models.EditModel.Controller.SubController> GetSubControllerList()
    {
        // Needs SelectedSource to be set, since it matches on its Id.
        var targetController = controllerList.FirstOrDefault(x => x.PelvevanBusinessEntity.BusinessEntity.Id == SelectedSource.Id);
        return targetController.SubControllers.ToList();
    }

}

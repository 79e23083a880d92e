/*
 * Lets the editor choose which list variable a loop iterates over, and keeps the loop's target,
 * business entity, loop type and outgoing index variables in step with that choice.
 * OnLoopTargetChange looks up the chosen ID among the action's variable metas and refuses a change
 * of type while an index variable is still referenced. It passes each accepted choice to
 * ApplyNewTarget, which writes the new state onto the bound LoopAction.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.BusinessControllers;
using Pelvevan.Models.Actions;
using Pelvevan.Blazor.Editor.Components.Actions.ActionServices;
using Syncfusion.Blazor.Popups;
using Pelvevan.Models.ViewModels;
using Pelvevan.Blazor.Editor.Components.General;
using Pelvevan.Blazor.Editor.Services;

namespace Pelvevan.Blazor.Editor.Components.Actions.LoopActions
{
    public partial class LoopActionEditComponent : PelvevanSolutionComponentBase
    {
        public EventCallback<PelvevanComboBoxModel> OnValueChange { get; set; }

        [Parameter]
        public LoopAction LoopAction { get; set; }

        [Inject]
        private IActionTemplateService atService { get; set; }
        /// <summary>
        /// Used to show the alert when a type change is refused.
        /// </summary>
        [Inject] public SfDialogService DialogService { get; set; }

    


        /// <summary>
        /// An empty newTarget changes nothing. When no target is set yet, the new one is applied at
        /// once; otherwise the old and new metas are compared before anything is written.
        /// </summary>
        private async Task OnLoopTargetChange(string newTarget)
        {
            var allAvm = LoopAction.GetAllActionVariableMetas();

            ActionVariableMeta? newVariableMetaData = null;

            if (!string.IsNullOrEmpty(newTarget))
            {
                newVariableMetaData = allAvm.FirstOrDefault(x => x.ID == newTarget);
                // On a first selection whose ID is found, LoopTarget then equals newTarget, so the
                // check below ends the method.
                if (string.IsNullOrEmpty(LoopAction.LoopTarget))
                {
                    ApplyNewTarget(newVariableMetaData, true);
                }
            }
            else
            {
                return;
            }

            if (LoopAction.LoopTarget == newTarget)
            {
                return;
            }

            ActionVariableMeta? oldVariableMetaData = null;
            if (!string.IsNullOrEmpty(LoopAction.LoopTarget))
            {
                oldVariableMetaData = allAvm.FirstOrDefault(x => x.ID == LoopAction.LoopTarget);
            }


            // ActionName and ActionDescription entries never count; only the other index
            // variables, referenced by name or by ID, block a type change.
            var isInUse =
                LoopAction.OutgoingIndexVariablesMeta.Where(x => x.LocalName != "ActionName" && x.LocalName != "ActionDescription")
                    .Any(avm =>

                        LoopAction.VariableNameIsInUse(avm.VariableName).Any() ||
                        LoopAction.VariableIdInUse(avm.ID).Any()

                    );
            //check if outgoing was changes to allow or not allow
            if (isInUse)
            {
                if (IsAvmTheSameType(oldVariableMetaData, newVariableMetaData) == false)

                {
                    // Returning after the alert leaves LoopTarget and the index variables as they
                    // were.
                    await DialogService.AlertAsync("You can not change the source to other types, because the index is in use by the loop!");
                    return;
                }
            }

            // Index variables are dropped only when the type or business entity differs. For
            // example, switching from one StringList to another StringList keeps them.
            ApplyNewTarget(newVariableMetaData, !IsAvmTheSameType(oldVariableMetaData, newVariableMetaData));

        }


        private bool IsAvmTheSameType(ActionVariableMeta? oldAvm, ActionVariableMeta? newAvm)
        {
            // A missing meta on either side counts as a different type, so an unknown old or new
            // target always clears the index variables.
            if (oldAvm == null || newAvm == null) return false;
            return oldAvm.Type == newAvm.Type && string.Equals(
                oldAvm.BusinessEntityName,
                newAvm.BusinessEntityName,
                StringComparison.Ordinal
            );
        }

        private void ApplyNewTarget(ActionVariableMeta? meta, bool removeOutgoings)
        {
            // Clearing returns before RemoveAll, so the existing index variables stay in place.
            if (meta == null)
            {
                LoopAction.LoopTarget = null;
                LoopAction.BusinessEntity = null;
                return;
            }

            LoopAction.BusinessEntity = meta.BusinessEntityName;
            LoopAction.LoopTarget = meta.ID;

            // Entferne nur echte IndexVariables, falls gesetzt
            if (removeOutgoings)
            {
                LoopAction.OutgoingIndexVariablesMeta.RemoveAll(x =>
                    x.LocalName != "ActionName" && x.LocalName != "ActionDescription");
            }


            // A meta type outside these seven list types leaves LoopType at its previous value.
            switch (meta.Type)
            {
                case ActionVariableTypes.BooleanList:
                    LoopAction.LoopType = LoopTypes.BooleanList;
                    break;
                case ActionVariableTypes.FloatList:
                    LoopAction.LoopType = LoopTypes.FloatList;
                    break;
                case ActionVariableTypes.IntegerList:
                    LoopAction.LoopType = LoopTypes.IntegerList;
                    break;
                case ActionVariableTypes.StringList:
                    LoopAction.LoopType = LoopTypes.StringList;
                    break;
                case ActionVariableTypes.BusinessEntityList:
                    LoopAction.LoopType = LoopTypes.EntityList;
                    break;
                case ActionVariableTypes.FileList:
                    LoopAction.LoopType = LoopTypes.FilesList;
                    break;
                case ActionVariableTypes.FolderList:
                    LoopAction.LoopType = LoopTypes.FoldersList;
                    break;
            }
        }
    }
}

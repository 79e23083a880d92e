/*
 * Edits a get-lookup action: which lookup it targets, its constraints and its Skip/Take paging
 * parameters. OnParametersSet makes sure Constraints and the paging parameters exist, then finds
 * the targeted lookup by name and stamps that name onto the action's lookup-type outgoing
 * variables. The resolved lookup is kept in selectedLookup, which the column helpers and
 * GetAppends read. When the user picks a different lookup, OnLookupSelected asks for confirmation
 * if constraints exist, then drops the constraints that no longer match the new lookup's columns.
 * CanChangeLookup reports whether any outgoing variable is in use, and leaves a message in
 * inUseVariable.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;
using System.Data.Common;
using Pelvevan.Models;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services.EditorServices;
using Syncfusion.Blazor.DropDowns;
using Pelvevan.Models.EditModel.Lookup;
using Pelvevan.Models.EditModel.CopyAction;


namespace Pelvevan.Blazor.Editor.Components.Actions.GetLookupActions
{
    public partial class GetLookupActionEditComponent: PelvevanSolutionComponentBase
    {
        [Parameter]
        public GetLookupAction GetLookupAction { get; set; }

        [Inject] private Syncfusion.Blazor.Popups.SfDialogService DialogService { get; set; }
        [Inject] private ILookupEditService lookupService { get; set; }
        [Inject] private IEditorService ES { get; set; }

        private List<LookUpEditModel> lookupList;
            private LookUpEditModel selectedLookup;
        private string inUseVariable;

        private static readonly IReadOnlyCollection<PelvevanParameterType> PaginationParameterTypes =
            new[] { PelvevanParameterType.Integer, PelvevanParameterType.Parameter };

        protected override void OnParametersSet()
        {
            // Constraints is created here so the markup and the selection handler can rely on it
            // being set.
            GetLookupAction.Constraints ??= new ConstraintsEditModel();
            // Paging parameters that already exist are kept; only missing ones are created.
            EnsurePaginationParameters();

            if (!string.IsNullOrEmpty(GetLookupAction.TargetName))
            {
                var lookups = GetLookups();

                // The match is an exact name comparison; with no match selectedLookup is null and
                // the column helpers return empty results.
                selectedLookup = lookups.FirstOrDefault(l => l.Name == GetLookupAction.TargetName);

                if (selectedLookup != null)
                {
                    // Only outgoing variables of type Lookup take the lookup name.
                    foreach (var item in GetLookupAction.OutgoingCascadedVariablesMeta.Where(x => x.Type == ActionVariableTypes.Lookup))
                    {
                        item.LookupName = selectedLookup.Name;
                    }
                }
            }
        }

        private List<LookUpEditModel> GetLookups()
        {
            // Each call reloads the list from the service and replaces the cached lookupList.
            lookupList = lookupService.GetLookups(Solution);
            return lookupList;
        }

        private async Task OnLookupSelected(SelectEventArgs<LookUpEditModel> args)
        {
            if (args.ItemData == null) return;
            // Choosing the lookup that is already selected (same Name) changes nothing.
            if (selectedLookup == null || selectedLookup.Name != args.ItemData.Name)
            {
                if (GetLookupAction.Constraints?.Constraint?.Count > 0)
                {
                    // Setting args.Cancel when the user declines keeps the dropdown on the
                    // previous lookup and leaves constraints untouched.
                    var confirmed = await DialogService.ConfirmAsync("There are parameters on current lookup. By changing it, invalid parameters will be removed!");
                    if (!confirmed)
                    {
                        args.Cancel = true;
                        return;
                    }
                }

                // selectedLookup must be updated before GetConstraintColumns, which reads it.
                selectedLookup = args.ItemData;

                GetLookupAction.Constraints ??= new ConstraintsEditModel();
                GetLookupAction.Constraints.Constraint ??= new System.Collections.ObjectModel.ObservableCollection<ConstraintEditModel>();

                var columns = GetConstraintColumns();
                
                // ToList takes a snapshot so items can be removed while looping. For example, with
                // new columns "Id" and "Name" and constraints whose PropertyParameter values are
                // "Id" and "Code", only the "Code" constraint is removed; a constraint with no
                // PropertyParameter yields null and is removed too.
                var removableConstraints = 
                    GetLookupAction.Constraints.Constraint.Where(constraint => !columns.Contains(constraint.PropertyParameter?.Value)).ToList();

                foreach (var item in removableConstraints)
                {
                    GetLookupAction.Constraints.Constraint.Remove(item);
                }
            }
        }

        private void EnsurePaginationParameters()
        {
            // InvariantCulture keeps the numeric text independent of the current UI culture.
            GetLookupAction.SkipParameter ??= new PelvevanParameter
            {
                Name = "Skip",
                Value = GetLookupAction.Skip.ToString(System.Globalization.CultureInfo.InvariantCulture),
                ParameterType = PelvevanParameterType.Integer
            };

            GetLookupAction.TakeParameter ??= new PelvevanParameter
            {
                Name = "Take",
                Value = GetLookupAction.Take.ToString(System.Globalization.CultureInfo.InvariantCulture),
                ParameterType = PelvevanParameterType.Integer
            };
        }


        private List<string> GetConstraintColumns()
        {
            // Returns an empty list when no lookup is selected or it reports no columns.
            return selectedLookup?.GetConstraintColumns()?.Keys.ToList() ?? new List<string>();
        }

        private IReadOnlyDictionary<string, string> GetConstraintColumnTypes()
        {
            // Returns the whole map rather than only its keys, with an empty dictionary as the
            // fallback.
            return selectedLookup?.GetConstraintColumns() ?? new Dictionary<string, string>();
        }

        private List<Pelvevan.Models.EditModel.Lookup.LookupAppend> GetAppends()
        {
            // Requires selectedLookup to be set, because it is dereferenced without a check.
            var appends = selectedLookup.Domain.OleDB.QueryExtensions.Where.Append.ToList();

            return appends;
        }

        private bool CanChangeLookup()
        {
            // ActionName and ActionDescription are left out of the in-use check.
            foreach (var variable in GetLookupAction.GetAllOutGoingVariablesMetas().Where(x=>x.LocalName != "ActionName" && x.LocalName!="ActionDescription"))
            {
                // A variable counts as in use if it is matched by name or by ID; the first one
                // found stops the loop.
                var log = GetLookupAction.VariableNameIsInUse(variable.VariableName)
                .Concat(GetLookupAction.VariableIdInUse(variable.ID))
                .ToList();
                if (log != null && log.Count > 0)
                {
                    inUseVariable = "There are variables in use and cannot change the lookup!";
                    return false;
                }
            }
            
            // The message is cleared when the change is allowed, so an earlier warning does not
            // linger.
            inUseVariable = "";
            return true;
        }

        
    }
}

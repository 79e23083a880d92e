/*
 * Edits a get-entity-list action. On initialization it makes sure Skip and Take parameters exist
 * and looks up the business entity named by the action's target. Choosing a different source
 * entity replaces the where constraints, except on the first choice. CanChangeTarget refuses a
 * target change while any outgoing variable is in use, and sets a message when it refuses.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services.EditorServices;

namespace Pelvevan.Blazor.Editor.Components.Actions.GetEntityListActions
{
    public partial class GetEntityListActionEditComponent : PelvevanSolutionComponentBase
    {
        [Parameter]
        public GetEntityListAction GetEntitiesListAction { get; set; }

        [Inject]
        public IBusinessEntityEditService BusinessEntityEs { get; set; } = default!;

        private BusinessEntityEditModel SelectedSource;
        private string inUseVariable;
        /// <summary>
        /// Stays true until a source has been resolved or chosen; while it is true, the next
        /// selection keeps the existing where constraints.
        /// </summary>
        private bool sourceInitial = true;
        private static readonly IReadOnlyCollection<PelvevanParameterType> PaginationParameterTypes = new[]
        {
            PelvevanParameterType.Integer,
            PelvevanParameterType.Variable
        };

        protected override void OnInitialized()
        {
            EnsurePaginationParameters();

            if (!string.IsNullOrEmpty(GetEntitiesListAction.TargetName))
            {
                SelectedSource = BusinessEntityEs.Get(Solution, GetEntitiesListAction.TargetName);
                // If the stored target name no longer resolves, the flag stays true, so the first
                // manual pick keeps the saved constraints.
                sourceInitial = SelectedSource == null;
            }
        }

        private void EnsurePaginationParameters()
        {
            // The ??= operator fills only missing parameters, so saved ones survive; the invariant
            // culture turns a Skip of 20 into "20" in any locale.
            GetEntitiesListAction.SkipParameter ??= new PelvevanParameter
            {
                Name = "Skip",
                Value = GetEntitiesListAction.Skip.ToString(CultureInfo.InvariantCulture),
                ParameterType = PelvevanParameterType.Integer
            };

            GetEntitiesListAction.TakeParameter ??= new PelvevanParameter
            {
                Name = "Take",
                Value = GetEntitiesListAction.Take.ToString(CultureInfo.InvariantCulture),
                ParameterType = PelvevanParameterType.Integer
            };
        }

        private void SelectSource(BusinessEntityEditModel businessEntityModel)
        {
            // Picking the entity that is already selected, matched by name, changes nothing and
            // keeps its constraints.
            if (SelectedSource == null || SelectedSource.Name != businessEntityModel.Name)
            {
                SelectedSource = businessEntityModel;
                GetEntitiesListAction.WhereConstraints ??= new ConstraintsEditModel();

                // Example: an action loaded with target A gets empty constraints when B is chosen,
                // but an action with no resolved target keeps them on its first pick.
                if (!sourceInitial)
                {
                    GetEntitiesListAction.WhereConstraints = new ConstraintsEditModel();
                }

                sourceInitial = false;
            }
        }

        private bool CanChangeTarget()
        {
            // ActionName and ActionDescription are left out of the in-use check.
            foreach (var v in GetEntitiesListAction.OutgoingCascadedVariablesMeta
                         .Where(x => x.LocalName != "ActionName" && x.LocalName != "ActionDescription"))
            {
                // A variable counts as in use when it is referenced either by name or by ID, and
                // one hit is enough to block the change.
                var inuseVar = GetEntitiesListAction.VariableNameIsInUse(v.VariableName, null).Concat(GetEntitiesListAction.VariableIdInUse(v.ID)).ToList();
                if (inuseVar is { Count: > 0 })
                {
                    inUseVariable = "There are variables in use and cannot change the lookup!";
                    return false;
                }
            }

            // Clears any earlier refusal message once the check passes.
            inUseVariable = "";
            return true;
        }
    }
}

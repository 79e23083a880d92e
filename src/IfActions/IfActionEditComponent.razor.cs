/*
 * Backs an editor for an IfAction by making sure its OrConstraint list exists and holds at least
 * one constraint whenever parameters are set, and lets a constraint be removed.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.IfActions
{
    /// <summary>
    /// An IfActionEditComponent.
    /// </summary>
    public partial class IfActionEditComponent : PelvevanSolutionComponentBase
    {

        [Parameter] public IfAction IfAction { get; set; }

        protected override void OnParametersSet()
        {
            if (IfAction != null)
            {
                if (IfAction.OrConstraint == null || IfAction.OrConstraint.Count == 0)
                {
                    // A null list gets a new instance, while an existing empty one is kept; either
                    // way one blank constraint is added.
                    IfAction.OrConstraint ??= new();
                    IfAction.OrConstraint.Add(new Pelvevan.Models.EditModel.CopyAction.ConstraintsEditModel());

                }
            }
        }

        private void HandleDelete(Pelvevan.Models.EditModel.CopyAction.ConstraintsEditModel constraint)
        {
            IfAction.OrConstraint.Remove(constraint);
            // The list is changed in place, so a re-render is requested explicitly.
            this.StateHasChanged();
        }

    }
}

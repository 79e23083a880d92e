/*
 * Shows a debug view of OR-combined constraint groups; the combined result is true when at least
 * one group's Result is true.
 */
using System.Collections.ObjectModel;
using Microsoft.AspNetCore.Components;
using Pelvevan.Models.EditModel.CopyAction;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Constraint;

public partial class DebugOrConstraintComponent
{
    [Parameter] public ObservableCollection<ConstraintsEditModel> OrConstraints { get; set; }

    private bool OrConstraintResult()
    {
        // Any returns false on an empty collection, so no groups reads as false.
        if (OrConstraints.Any(c => c.Result))
        {
            return true;
        }

        return false;
    }
}

/*
 * Describes reading a single record of the entity named by TargetName, chosen either by an
 * identifier or by where constraints, with the sub controllers in IncludedSubControllers read
 * alongside. Validation checks the entity name and then only the selector that TargetType picks.
 */
using System.Collections.Generic;
using Pelvevan.Core;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Reads one business-entity record, by identifier or by where constraints.
/// </summary>
public class GetEntityAction : BaseAction, IEntityAction, IActionWhereConstraints
{
    public GetEntityAction()
    {
        DisplayName = "Get Entity";
    }

    public string TargetName { get; set; }
    public bool SuppressNotification { get; set; }
    public bool SuppressError { get; set; }
    public TargetType TargetType { get; set; }
    public PelvevanParameter TargetIdentifier { get; set; } = new();
    public ConstraintsEditModel WhereConstraints { get; set; } = new();
    /// <summary>
    /// Sub controllers read with the record: id to name.
    /// </summary>
    public Dictionary<string, string> IncludedSubControllers { get; set; } = new();

    protected override void ValidateAction(List<Error> errors)
    {
        if (string.IsNullOrWhiteSpace(TargetName))
        {
            AddError(errors, ErrorType.Error, "No business entity is selected.");
        }

        // Only the selector that matches TargetType is checked. With Identifier the where
        // constraints are ignored; with any other value the identifier is ignored and at least one
        // where constraint is required.
        if (TargetType == TargetType.Identifier)
        {
            if (IsEmpty(TargetIdentifier))
            {
                AddError(errors, ErrorType.Error, "No identifier of the record is given.");
            }
        }
        else if (WhereConstraints?.Constraint == null || WhereConstraints.Constraint.Count == 0)
        {
            AddError(errors, ErrorType.Error, "No where constraint is set.");
        }
    }
}

/*
 * Describes the deletion of one record of the entity named by TargetName, found by
 * TargetIdentifier. Validation runs both checks independently, so a step missing both the entity
 * and the identifier reports two errors.
 */
using System.Collections.Generic;
using Pelvevan.Core;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Deletes one business-entity record found by its identifier.
/// </summary>
public class DeleteEntityAction : BaseAction, IEntityAction
{
    public DeleteEntityAction()
    {
        DisplayName = "Delete Entity";
    }

    public string TargetName { get; set; }
    public bool SuppressNotification { get; set; }
    public bool SuppressError { get; set; }
    public PelvevanParameter TargetIdentifier { get; set; } = new();

    protected override void ValidateAction(List<Error> errors)
    {
        if (string.IsNullOrWhiteSpace(TargetName))
        {
            AddError(errors, ErrorType.Error, "No business entity is selected.");
        }

        if (IsEmpty(TargetIdentifier))
        {
            AddError(errors, ErrorType.Error, "No identifier of the record is given.");
        }
    }
}

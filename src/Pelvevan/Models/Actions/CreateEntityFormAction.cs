/*
 * Describes the step that opens a new-record form for the entity named by TargetName, pre-filled
 * from CreateParameters. UpsertOnConfirm comes from the form-action interface, and validation
 * checks only that an entity is chosen.
 */
using System.Collections.Generic;
using Pelvevan.Core;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Shows the form of a new business-entity record, filled with the given values.
/// </summary>
public class CreateEntityFormAction : BaseAction, IEntityAction, IEntityFormAction, IUserInteractive
{
    public CreateEntityFormAction()
    {
        DisplayName = "Create Entity Form";
    }

    public string TargetName { get; set; }
    public bool SuppressNotification { get; set; }
    public bool SuppressError { get; set; }
    public PelvevanParameters CreateParameters { get; set; } = new();
    public bool UpsertOnConfirm { get; set; }

    protected override void ValidateAction(List<Error> errors)
    {
        // Whitespace-only names count as missing, the same as null or empty names.
        if (string.IsNullOrWhiteSpace(TargetName))
        {
            AddError(errors, ErrorType.Error, "No business entity is selected.");
        }
    }
}

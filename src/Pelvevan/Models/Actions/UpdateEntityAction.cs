/*
 * Holds the settings of a step that updates one record of a named business entity. These are the
 * entity name, a parameter that gives the record's identifier, the property values to write, and
 * flags to suppress the notification and the error.
 */
using System.Collections.Generic;
using Pelvevan.Core;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Updates one business-entity record found by its identifier.
/// </summary>
public class UpdateEntityAction : BaseAction, IEntityAction
{
    public UpdateEntityAction()
    {
        DisplayName = "Update Entity";
    }

    public string TargetName { get; set; }
    public bool SuppressNotification { get; set; }
    public bool SuppressError { get; set; }
    public PelvevanParameter TargetIdentifier { get; set; } = new();
    public PelvevanParameters UpdateParameters { get; set; } = new();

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

        // A missing entity or identifier is an error, but an empty list of update values is only a
        // warning.
        if (IsEmpty(UpdateParameters))
        {
            AddError(errors, ErrorType.Warning, "No property to update is set.");
        }
    }
}

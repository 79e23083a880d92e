/*
 * Holds the settings of a step that opens the form of one business-entity record found by its
 * identifier. It carries preset update values, suppress flags and an UpsertOnConfirm switch.
 */
using System.Collections.Generic;
using Pelvevan.Core;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Shows the form of a business-entity record found by its identifier.
/// </summary>
public class UpdateEntityFormAction : BaseAction, IEntityAction, IEntityFormAction, IUserInteractive
{
    public UpdateEntityFormAction()
    {
        DisplayName = "Update Entity Form";
    }

    public string TargetName { get; set; }
    public bool SuppressNotification { get; set; }
    public bool SuppressError { get; set; }
    public PelvevanParameter TargetIdentifier { get; set; } = new();
    public PelvevanParameters UpdateParameters { get; set; } = new();
    public bool UpsertOnConfirm { get; set; }

    /// <summary>
    /// Only the entity and the identifier are checked. Unlike UpdateEntityAction, an empty
    /// UpdateParameters gives no warning here.
    /// </summary>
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

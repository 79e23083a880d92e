/*
 * Describes the step that creates a record of the entity named by TargetName, filled from
 * CreateParameters. Validation requires only the entity name.
 */
using System.Collections.Generic;
using Pelvevan.Core;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Creates a business-entity record with the given property values.
/// </summary>
public class CreateEntityAction : BaseAction, IEntityAction
{
    public CreateEntityAction()
    {
        DisplayName = "Create Entity";
    }

    public string TargetName { get; set; }
    public bool SuppressNotification { get; set; }
    public bool SuppressError { get; set; }
    /// <summary>
    /// Starts as an empty parameter set, so validation accepts a create with no property values.
    /// </summary>
    public PelvevanParameters CreateParameters { get; set; } = new();

    protected override void ValidateAction(List<Error> errors)
    {
        if (string.IsNullOrWhiteSpace(TargetName))
        {
            AddError(errors, ErrorType.Error, "No business entity is selected.");
        }
    }
}

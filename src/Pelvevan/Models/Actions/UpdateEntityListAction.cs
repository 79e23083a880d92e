/*
 * Extends the entity-list action with the property values to write on the records it matches.
 */
using System.Collections.Generic;
using Pelvevan.Core;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Updates the business-entity records that meet the where constraints.
/// </summary>
public class UpdateEntityListAction : EntityListAction
{
    public UpdateEntityListAction()
    {
        DisplayName = "Update Entities List";
    }

    public PelvevanParameters UpdateParameters { get; set; } = new();

    protected override void ValidateAction(List<Error> errors)
    {
        // The base checks run first, so their errors come before the warning below.
        base.ValidateAction(errors);

        if (IsEmpty(UpdateParameters))
        {
            AddError(errors, ErrorType.Warning, "No property to update is set.");
        }
    }
}

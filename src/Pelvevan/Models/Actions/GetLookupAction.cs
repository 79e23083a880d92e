/*
 * Describes reading a lookup named by TargetName, filtered by Constraints and paged by Skip and
 * Take or their parameter forms. Validation checks only that a lookup is chosen, and leaves the
 * constraints and paging unchecked.
 */
using System.Collections.Generic;
using Pelvevan.Core;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Reads the rows of a lookup that meet the constraints into a data table.
/// </summary>
public class GetLookupAction : BaseAction, IEntityAction
{
    public GetLookupAction()
    {
        DisplayName = "Get Lookup";
    }

    public string TargetName { get; set; }
    public bool SuppressNotification { get; set; }
    public bool SuppressError { get; set; }
    public ConstraintsEditModel Constraints { get; set; } = new();
    public int Skip { get; set; }
    public int Take { get; set; }
    /// <summary>
    /// Unlike the other parameter properties, these two start as null.
    /// </summary>
    public PelvevanParameter SkipParameter { get; set; }
    public PelvevanParameter TakeParameter { get; set; }

    protected override void ValidateAction(List<Error> errors)
    {
        if (string.IsNullOrWhiteSpace(TargetName))
        {
            AddError(errors, ErrorType.Error, "No lookup is selected.");
        }
    }
}

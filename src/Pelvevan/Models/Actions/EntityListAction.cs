using System.Collections.Generic;
using System.Linq;
using Pelvevan.Core;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// An action on the business-entity records that meet the where constraints, a page (Skip/Take)
/// at a time: Get, Update and Delete Entities List.
/// </summary>
public abstract class EntityListAction : BaseAction, IEntityAction, IActionWhereConstraints
{
    public string TargetName { get; set; }
    public bool SuppressNotification { get; set; }
    public bool SuppressError { get; set; }
    public ConstraintsEditModel WhereConstraints { get; set; } = new();
    public int Skip { get; set; }
    public int Take { get; set; }
    public PelvevanParameter SkipParameter { get; set; }
    public PelvevanParameter TakeParameter { get; set; }

    /// <summary>
    /// What is said when no where constraint is set.
    /// </summary>
    protected virtual Error NoWhereConstraint => new() { ErrorType = ErrorType.Warning, Message = "No where constraint is set; the action works on all records." };

    protected override void ValidateAction(List<Error> errors)
    {
        if (string.IsNullOrWhiteSpace(TargetName))
        {
            AddError(errors, ErrorType.Error, "No business entity is selected.");
        }

        if (WhereConstraints?.Constraint == null || WhereConstraints.Constraint.Count == 0)
        {
            errors.Add(NoWhereConstraint);
        }
        else if (WhereConstraints.Constraint.Any(c => string.IsNullOrWhiteSpace(c.PropertyName)))
        {
            AddError(errors, ErrorType.Error, "A where constraint has no property.");
        }
    }
}

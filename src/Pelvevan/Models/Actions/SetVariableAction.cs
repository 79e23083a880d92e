using System.Collections.Generic;
using System.Linq;
using Pelvevan.Core;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Sets or updates variables, one item per assignment.
/// </summary>
public class SetVariableAction : BaseAction
{
    public SetVariableAction()
    {
        DisplayName = "Set Variable";
    }

    public List<ISetVariableItem> Items { get; set; } = new();

    protected override void ValidateAction(List<Error> errors)
    {
        if (Items == null || Items.Count == 0)
        {
            AddError(errors, ErrorType.Warning, "No variable is set.");
            return;
        }
        if (Items.Any(i => i.IsUpdate && string.IsNullOrWhiteSpace(i.TargetVariable)))
        {
            AddError(errors, ErrorType.Error, "An update has no target variable.");
        }
    }
}

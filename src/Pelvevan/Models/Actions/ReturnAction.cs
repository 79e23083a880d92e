/*
 * Defines the step that ends a method with a list of return values. Validation checks where the
 * step is placed and whether its required values are filled.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvevan.Core;
using Pelvevan.Models.Actions.Graph;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Ends a method and gives back its return values.
/// </summary>
public class ReturnAction : BaseAction, IEndingAction
{
    public ReturnAction()
    {
        DisplayName = "Return";
    }

    public List<ActionVariableDynamicMeta> ReturnParameters { get; set; } = new();

    protected override void ValidateAction(List<Error> errors)
    {
        // Follows Parent links up to the root. The root must be a MethodAction, so a return under
        // any other starting action is an error.
        INodeGraph root = this;
        while (root.Parent != null)
        {
            root = root.Parent;
        }
        if (root is not MethodAction)
        {
            AddError(errors, ErrorType.Error, "A return action belongs in a method.");
        }
        // Only parameters marked required are checked, and a null list is treated as empty.
        foreach (var parameter in (ReturnParameters ?? new List<ActionVariableDynamicMeta>()).Where(p => p.IsRequired && IsEmpty(p.Parameter)))
        {
            AddError(errors, ErrorType.Error, $"The return value '{parameter.Name}' has no value.");
        }
    }
}

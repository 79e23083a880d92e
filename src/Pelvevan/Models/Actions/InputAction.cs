/*
 * Defines a form step with a label, confirm and discard button styles, and a list of input
 * controls. Validation, run through the base ValidateAction hook, reports an empty form, unnamed
 * inputs and repeated names, each as an error.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvevan.Core;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Shows a form of input controls; the entered values become its outgoing variables.
/// </summary>
public class InputAction : BaseAction, IUserInteractive
{
    public InputAction()
    {
        DisplayName = "Input";
    }

    public PelvevanParameter Label { get; set; } = new();
    public List<InputActionParameter> InputParameters { get; set; } = new();
    public PelvevanButtonStyle ConfirmButtonStyle { get; set; } = new();
    public PelvevanButtonStyle DiscardButtonStyle { get; set; } = new();

    protected override void ValidateAction(List<Error> errors)
    {
        // A null or empty list ends validation here, so the name checks below never run on it.
        if (InputParameters == null || InputParameters.Count == 0)
        {
            AddError(errors, ErrorType.Error, "The form has no inputs.");
            return;
        }
        if (InputParameters.Any(p => string.IsNullOrWhiteSpace(p.Name)))
        {
            AddError(errors, ErrorType.Error, "An input has no name.");
        }
        // Blank names are filtered out before grouping, so they are reported only once, above, and
        // not as duplicates. For example, the names A, A, B and a blank one give one duplicate
        // error, for A. Matching is case-sensitive, so A and a differ.
        foreach (var name in InputParameters.Where(p => !string.IsNullOrWhiteSpace(p.Name)).GroupBy(p => p.Name).Where(g => g.Count() > 1).Select(g => g.Key))
        {
            AddError(errors, ErrorType.Error, $"The input name '{name}' is used more than once.");
        }
    }
}

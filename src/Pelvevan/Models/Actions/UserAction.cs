using System.Collections.Generic;
using System.Linq;
using Pelvevan.Core;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// An action a user starts from a button of a business controller.
/// </summary>
public class UserAction : BaseAction, IStartingAction, ICancelOnErrorAction
{
    public UserAction()
    {
        DisplayName = "User Action";
    }

    public string TargetController { get; set; }
    public bool Published { get; set; }
    public bool CancelOnError { get; set; }
    public string GroupName { get; set; }
    public ActionRunType ActionRunType { get; set; }
    public bool AllowBulk { get; set; }
    public bool AllowCancel { get; set; }
    public PelvevanButtonStyle ButtonStyle { get; set; } = new();
    public PelvevanParameter DisplayLabel { get; set; } = new();
    public ConstraintsEditModel VisibleConstraints { get; set; } = new();
    public ConstraintsEditModel EnableConstraints { get; set; } = new();
    /// <summary>
    /// Method deciding whether the button shows; used when IsActive.
    /// </summary>
    public MethodCallerAction VisibilityMethod { get; set; } = new();
    /// <summary>
    /// Method deciding whether the button is enabled; used when IsActive.
    /// </summary>
    public MethodCallerAction EnableMethod { get; set; } = new();
    public ActionDebugConfiguration DebugConfiguration { get; set; } = new();

    /// <summary>
    /// Checks a method caller that must give a Boolean: when active it needs a method, and one
    /// Boolean return value marked as main value. Adds the errors to result.
    /// </summary>
    public static void ValidateBooleanMethodCaller(PelvevanActionResult result, MethodCallerAction caller, string label, List<ActionVariableMeta> returnParameters)
    {
        if (result == null || caller == null || !caller.IsActive)
        {
            return;
        }
        result.Errors ??= new List<Error>();
        if (string.IsNullOrWhiteSpace(caller.MethodId))
        {
            AddError(result.Errors, ErrorType.Error, $"{label}: no method is selected.");
            return;
        }
        var booleans = (returnParameters ?? new List<ActionVariableMeta>()).Where(p => p.Type == ActionVariableTypes.Boolean).ToList();
        if (booleans.Count == 0)
        {
            AddError(result.Errors, ErrorType.Error, $"{label}: the method returns no Boolean value.");
        }
        else if (booleans.Count(p => p.MainValue) != 1 && booleans.Count > 1)
        {
            AddError(result.Errors, ErrorType.Error, $"{label}: mark one Boolean return value as main value.");
        }
        if (result.Errors.Any(e => e.ErrorType is ErrorType.Error or ErrorType.Critical))
        {
            result.Result = PelvevanActionResult.PelvevanActionsResults.Failed;
        }
    }

    protected override void ValidateAction(List<Error> errors)
    {
        if (string.IsNullOrWhiteSpace(TargetController))
        {
            AddError(errors, ErrorType.Error, "No business controller is selected.");
        }
        if (IsEmpty(DisplayLabel))
        {
            AddError(errors, ErrorType.Warning, "The button has no label.");
        }
        var result = new PelvevanActionResult { Errors = errors };
        ValidateBooleanMethodCaller(result, VisibilityMethod, "Visibility method", VisibilityMethod?.ReturnParameters);
        ValidateBooleanMethodCaller(result, EnableMethod, "Enable method", EnableMethod?.ReturnParameters);
    }
}

using System.Collections.Generic;
using System.Collections.ObjectModel;
using Pelvevan.Core;
using Pelvevan.Models.EditModel.CopyAction;

namespace Pelvevan.Models.Actions;

/// <summary>
/// An action started by an event (e.g. a user created) of a business controller.
/// </summary>
public class EventAction : BaseAction, IStartingAction, ICancelOnErrorAction, IActionOrConstraints
{
    public EventAction()
    {
        DisplayName = "Event Action";
    }

    public EventActionType EventType { get; set; }
    public string TargetController { get; set; }
    public bool Published { get; set; }
    public bool CancelOnError { get; set; }
    public string GroupName { get; set; }
    /// <summary>
    /// Conditions the event must meet for the action to run; empty runs always.
    /// </summary>
    public ObservableCollection<ConstraintsEditModel> OrConstraint { get; set; } = new();

    protected override void ValidateAction(List<Error> errors)
    {
        if (string.IsNullOrWhiteSpace(TargetController))
        {
            AddError(errors, ErrorType.Error, "No business controller is selected.");
        }
    }
}

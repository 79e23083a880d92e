using System.Collections.ObjectModel;
using Pelvevan.Models.EditModel.CopyAction;

namespace Pelvevan.Models.Actions;

/// <summary>
/// An action with OR groups of conditions (each group an AND of constraints).
/// </summary>
public interface IActionOrConstraints
{
    ObservableCollection<ConstraintsEditModel> OrConstraint { get; set; }
}

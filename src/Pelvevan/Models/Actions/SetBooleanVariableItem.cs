using System.Collections.ObjectModel;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Sets a boolean variable to a constant or to the result of the OR conditions.
/// </summary>
public class SetBooleanVariableItem : ISetVariableItem
{
    public bool IsUpdate { get; set; }
    /// <summary>
    /// ID of the variable set.
    /// </summary>
    public string TargetVariable { get; set; }
    public PelvevanParameter Input { get; set; } = new();
    public BooleanInputType InputType { get; set; }
    public bool ConstValue { get; set; }
    public ObservableCollection<ConstraintsEditModel> OrConstraint { get; set; } = new();
}

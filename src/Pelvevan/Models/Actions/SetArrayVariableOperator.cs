/*
 * Describes one list assignment of a SetVariableAction: the operation, the element kind, the input
 * values, the target variable ID and the OR constraints that select the affected items.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Inserts, updates or deletes items of a list variable (those meeting OrConstraint).
/// </summary>
public class SetArrayVariableOperator : ISetVariableItem
{
    public bool IsUpdate { get; set; }
    public SetListVariableOperator ArrayOperatorType { get; set; }
    /// <summary>
    /// SetVariableAction reads this when declaring a new variable: Strings gives a StringList
    /// variable, and any other value gives List.
    /// </summary>
    public SetListVariableTypes SetListVariableType { get; set; }
    public PelvevanParameter Input { get; set; } = new();
    public List<PelvevanParameter> InputFields { get; set; } = new();
    public string TargetVariable { get; set; }
    public ObservableCollection<ConstraintsEditModel> OrConstraint { get; set; } = new();
}

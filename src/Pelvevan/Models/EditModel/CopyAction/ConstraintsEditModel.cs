using System.Collections.ObjectModel;

namespace Pelvevan.Models.EditModel.CopyAction;

/// <summary>
/// A group of conditions that must all hold (AND); several groups form an OR list. Result holds
/// the outcome of the group while debugging.
/// </summary>
public class ConstraintsEditModel
{
    public ObservableCollection<ConstraintEditModel> Constraint { get; set; } = new();
    public bool Result { get; set; }
}

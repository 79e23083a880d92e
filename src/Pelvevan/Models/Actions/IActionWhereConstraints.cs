using Pelvevan.Models.EditModel.CopyAction;

namespace Pelvevan.Models.Actions;

/// <summary>
/// An entity action that selects its records with a where clause.
/// </summary>
public interface IActionWhereConstraints
{
    ConstraintsEditModel WhereConstraints { get; set; }
}

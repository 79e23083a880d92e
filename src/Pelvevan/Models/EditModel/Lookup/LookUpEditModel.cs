using System.Collections.Generic;
using System.Linq;
using Pelvevan.Models.EditModel;

namespace Pelvevan.Models.EditModel.Lookup;

/// <summary>
/// The definition of a lookup (a read-only table of the solution): its columns and its source.
/// </summary>
public class LookUpEditModel : BaseEditModel
{
    public List<LookupColumnEditModel> Columns { get; set; } = new();
    public LookupDomain Domain { get; set; } = new();

    /// <summary>
    /// The names of all columns, in order.
    /// </summary>
    public List<string> GetColumns()
    {
        return (Columns ?? new List<LookupColumnEditModel>())
            .Where(c => c != null && !string.IsNullOrEmpty(c.Name))
            .Select(c => c.Name)
            .ToList();
    }

    /// <summary>
    /// The columns a lookup can be filtered on, each with its type name.
    /// </summary>
    public Dictionary<string, string> GetConstraintColumns()
    {
        var result = new Dictionary<string, string>();
        foreach (var column in Columns ?? new List<LookupColumnEditModel>())
        {
            if (column == null || string.IsNullOrEmpty(column.Name) || !column.Constraint) continue;
            result[column.Name] = column.DataType ?? "string";
        }
        return result;
    }
}

using System.Collections.Generic;

namespace Pelvevan.Models.EditModel.Lookup;

/// <summary>
/// The where clause extensions of a lookup's query.
/// </summary>
public class LookupWhereEditModel
{
    public List<LookupAppend> Append { get; set; } = new();
}

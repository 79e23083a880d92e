namespace Pelvevan.Models.EditModel.Lookup;

/// <summary>
/// A column of a lookup: its name, its type name ("string", "int", ...) and whether the lookup
/// can be filtered on it.
/// </summary>
public class LookupColumnEditModel
{
    public string Name { get; set; }
    public string DataType { get; set; }
    public bool Constraint { get; set; } = true;
}

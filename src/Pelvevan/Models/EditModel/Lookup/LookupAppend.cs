namespace Pelvevan.Models.EditModel.Lookup;

/// <summary>
/// A piece appended to the where clause of a lookup's query.
/// </summary>
public class LookupAppend
{
}

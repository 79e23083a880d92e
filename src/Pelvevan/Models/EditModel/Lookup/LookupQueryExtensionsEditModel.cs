namespace Pelvevan.Models.EditModel.Lookup;

/// <summary>
/// What a lookup adds to its base query.
/// </summary>
public class LookupQueryExtensionsEditModel
{
    public LookupWhereEditModel Where { get; set; } = new();
}

namespace Pelvevan.Models.EditModel.Lookup;

/// <summary>
/// The database (OLE DB) source of a lookup and its query extensions.
/// </summary>
public class LookupDomainEditModel
{
    public LookupQueryExtensionsEditModel QueryExtensions { get; set; } = new();
}

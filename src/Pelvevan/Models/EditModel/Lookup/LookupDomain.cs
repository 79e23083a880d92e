namespace Pelvevan.Models.EditModel.Lookup;

/// <summary>
/// Where a lookup's rows come from.
/// </summary>
public class LookupDomain
{
    public LookupDomainEditModel OleDB { get; set; } = new();
}

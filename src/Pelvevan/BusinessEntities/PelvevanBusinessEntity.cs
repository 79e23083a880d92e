namespace Pelvevan.BusinessEntities;

/// <summary>
/// The result of loading one business entity record: the record itself (Data), or NotFound when
/// no record has the requested key.
/// </summary>
public class PelvevanBusinessEntity
{
    public IBusinessEntity Data { get; set; }
    public bool NotFound { get; set; }
}

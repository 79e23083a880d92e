namespace Pelvevan.BusinessEntities;

/// <summary>
/// A business entity record: what kind it is, its fields, its key field and the text it shows as.
/// </summary>
public interface IBusinessEntity
{
    string DisplayText { get; }
    BusinessEntityConfiguration Configuration { get; }
    BusinessEntityProperties Properties { get; }
    BusinessEntityProperty KeyProperty { get; }
}

using System.Linq;

namespace Pelvevan.BusinessEntities;

/// <summary>
/// A business entity record as stored data. The key field is the primary-key field (else the
/// first field).
/// </summary>
public class BusinessEntityData : IBusinessEntity
{
    public string DisplayText { get; set; }
    public BusinessEntityConfiguration Configuration { get; set; } = new();
    public BusinessEntityProperties Properties { get; set; } = new();

    [Newtonsoft.Json.JsonIgnore]
    public BusinessEntityProperty KeyProperty =>
        Properties?.FirstOrDefault(p => p != null && p.PrimaryKey) ?? Properties?.FirstOrDefault();
}

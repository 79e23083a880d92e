namespace Pelvevan.BusinessEntities;

/// <summary>
/// One field of a business entity record: its name, the base-entity field it maps to and that
/// field's type, its flags, and its value (with the looked-up value for a lookup field).
/// </summary>
public class BusinessEntityProperty
{
    public string Name { get; set; }
    public string MappingPropertyName { get; set; }
    public string MappingDataType { get; set; }
    public bool PrimaryKey { get; set; }
    public bool ReadOnly { get; set; }
    public bool Required { get; set; }
    public object Value { get; set; }
    public object LookUpValue { get; set; }

    /// <summary>
    /// The value as text; empty for no value.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public string ValueToString => Value?.ToString() ?? string.Empty;
}

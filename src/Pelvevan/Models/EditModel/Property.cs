namespace Pelvevan.Models.EditModel;

/// <summary>
/// A property (field) of a base entity as a business entity uses it. BaseEntityPropertyName is the
/// field's name in the base entity, DataType its type ("int", "string", "datetime", ...), and
/// DataStorage the field that stores its data (e.g. for a Thumbnail).
/// </summary>
public class Property
{
    public string Name { get; set; }
    public string BaseEntityPropertyName { get; set; }
    public string DataType { get; set; }
    public string DataStorage { get; set; }
    public bool PrimaryKey { get; set; }
    public bool Required { get; set; }
    public PropertyInput Input { get; set; } = new();
}

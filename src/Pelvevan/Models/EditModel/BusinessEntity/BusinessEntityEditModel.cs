using System.Collections.Generic;
using System.Linq;
using Pelvevan.Models.EditModel;

namespace Pelvevan.Models.EditModel.BusinessEntity;

/// <summary>
/// The definition of a business entity: its names and the base entities (with their properties)
/// it is built on.
/// </summary>
public class BusinessEntityEditModel : BaseEditModel
{
    public string UiName { get; set; }
    public List<BaseEntityEditModel> BaseEntities { get; set; } = new();

    /// <summary>
    /// The property the entity shows under this name (its own name first, then the base
    /// entity's field name); null if there is none.
    /// </summary>
    public Pelvevan.Models.EditModel.Property GetProperty(string propertyName)
    {
        var properties = AllProperties().ToList();
        return properties.FirstOrDefault(p => p.Name == propertyName)
            ?? properties.FirstOrDefault(p => p.BaseEntityPropertyName == propertyName);
    }

    /// <summary>
    /// The base-entity field with this name in any base entity (the field name first, then the
    /// entity's own name for it); null if there is none.
    /// </summary>
    public Pelvevan.Models.EditModel.Property GetBaseProperty(string basePropertyName)
    {
        var properties = AllProperties().ToList();
        return properties.FirstOrDefault(p => p.BaseEntityPropertyName == basePropertyName)
            ?? properties.FirstOrDefault(p => p.Name == basePropertyName);
    }

    /// <summary>
    /// The field with this name in the named base entity; null if either is missing.
    /// </summary>
    public Pelvevan.Models.EditModel.Property GetBaseProperty(string baseEntityName, string basePropertyName)
    {
        var baseEntity = BaseEntities?.FirstOrDefault(b => b.Name == baseEntityName);
        return baseEntity?.Properties?.Property?.FirstOrDefault(p => p.BaseEntityPropertyName == basePropertyName);
    }

    public IEnumerable<Pelvevan.Models.EditModel.Property> AllProperties()
    {
        return (BaseEntities ?? new List<BaseEntityEditModel>())
            .Where(b => b?.Properties?.Property != null)
            .SelectMany(b => b.Properties.Property)
            .Where(p => p != null);
    }
}

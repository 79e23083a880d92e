using System.Collections.Generic;

namespace Pelvevan.Models.EditModel.BusinessEntity;

/// <summary>
/// The properties a business entity takes from one base entity.
/// </summary>
public class BaseEntityProperties
{
    public List<Pelvevan.Models.EditModel.Property> Property { get; set; } = new();
}

using Pelvevan.Models.EditModel.BusinessEntity;

namespace Pelvevan.Models.EditModel.Controller;

/// <summary>
/// The business entity a business controller works on: its name and its definition.
/// </summary>
public class ControllerBusinessEntity
{
    public string BusinessEntityName { get; set; }
    public BusinessEntityEditModel BusinessEntity { get; set; }
}

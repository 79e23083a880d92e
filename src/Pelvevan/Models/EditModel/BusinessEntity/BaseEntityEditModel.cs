namespace Pelvevan.Models.EditModel.BusinessEntity;

/// <summary>
/// A base entity (table) a business entity is built on, with the properties it uses from it.
/// AddNewMode says what adding a new business entity record does to it ("Create" creates a row).
/// </summary>
public class BaseEntityEditModel
{
    public string Name { get; set; }
    public string AddNewMode { get; set; }
    public BaseEntityProperties Properties { get; set; } = new();
}

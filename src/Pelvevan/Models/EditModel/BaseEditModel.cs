namespace Pelvevan.Models.EditModel;

/// <summary>
/// The base of the solution's edit models (business entities, controllers, lookups), as opposed
/// to actions: each has an id and a name.
/// </summary>
public abstract class BaseEditModel
{
    public string Id { get; set; }
    public string Name { get; set; }
}

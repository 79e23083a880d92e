namespace Pelvevan.Models.EditModel;

/// <summary>
/// The mode an entity form is in: adding a new record, updating one, or only viewing it.
/// </summary>
public enum EditModes
{
    AddNew,
    Update,
    View
}

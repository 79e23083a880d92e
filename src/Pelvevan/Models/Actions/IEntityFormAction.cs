namespace Pelvevan.Models.Actions;

/// <summary>
/// An action that shows an entity form; UpsertOnConfirm saves the entity when the user confirms.
/// </summary>
public interface IEntityFormAction
{
    bool UpsertOnConfirm { get; set; }
}

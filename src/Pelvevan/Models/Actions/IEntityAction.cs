namespace Pelvevan.Models.Actions;

/// <summary>
/// An action on business entities.
/// </summary>
public interface IEntityAction
{
    bool SuppressNotification { get; set; }
    bool SuppressError { get; set; }
}

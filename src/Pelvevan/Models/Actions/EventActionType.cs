namespace Pelvevan.Models.Actions;

/// <summary>
/// The event that starts an EventAction.
/// </summary>
public enum EventActionType
{
    UserCreated,
    UserUpdated,
    UserDeleted,
    UserLoggedIn,
    EntityCreated,
    EntityUpdated,
    EntityDeleted
}

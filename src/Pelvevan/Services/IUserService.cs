namespace Pelvevan.Services;

/// <summary>
/// The user working in the editor.
/// </summary>
public interface IUserService
{
    LoggedInUser _loggedInUser { get; }
}

// Stand-in for the platform's sign-in: there is no sign-in here. The user is a plain user given
// by the settings Pelvevan:User:Id, Pelvevan:User:Name and Pelvevan:User:ControllerName.
namespace Pelvevan.Services;

public class UserService : IUserService
{
    public UserService(LoggedInUser loggedInUser)
    {
        _loggedInUser = loggedInUser;
    }

    public LoggedInUser _loggedInUser { get; }
}

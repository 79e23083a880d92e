namespace Pelvevan.Services;

/// <summary>
/// The user working in the editor: an id, a name, and the business controller whose records are
/// the solution's users.
/// </summary>
public class LoggedInUser
{
    public string LoggedInUserID { get; set; }
    public string UserName { get; set; }
    public string UserControllerName { get; set; }

    public string GetUserControllerName() => UserControllerName;
}

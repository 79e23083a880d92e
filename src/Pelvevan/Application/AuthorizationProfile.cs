namespace Pelvevan.Application;

/// <summary>
/// A named set of credentials a web-service action can call with.
/// </summary>
public class AuthorizationProfile
{
    public string ProfileId { get; set; }
    public string Name { get; set; }
}

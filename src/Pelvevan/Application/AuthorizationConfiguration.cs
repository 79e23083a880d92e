using System.Collections.Generic;

namespace Pelvevan.Application;

/// <summary>
/// The authorization profiles a solution defines.
/// </summary>
public class AuthorizationConfiguration
{
    public List<AuthorizationProfile> Profiles { get; set; } = new();
}

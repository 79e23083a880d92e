using Microsoft.AspNetCore.Components;

namespace Pelvevan.Blazor.BlazorExtensions;

public static class NavigationManagerExtensions
{
    /// <summary>
    /// The query parameter that brings the user back to the current page: "returnurl=" and the
    /// page's base-relative address, escaped. The graph editor's page hands it on as "ReturnUrl".
    /// </summary>
    public static string GetReturnParameter(this NavigationManager navigationManager)
    {
        return "returnurl=" + Uri.EscapeDataString(navigationManager.ToBaseRelativePath(navigationManager.Uri));
    }
}

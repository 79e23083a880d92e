using Pelvevan.Models.PelvevanMenus;

namespace Pelvevan.Models;

/// <summary>
/// The built parts of a solution's user interface, such as its dynamic menus.
/// </summary>
public class SolutionBuilding
{
    public PelvevanDynamicMenus DynamicMenus { get; set; } = new();
}

using System.Collections.Generic;

namespace Pelvevan.Models.PelvevanMenus;

/// <summary>
/// The dynamic menus of a solution.
/// </summary>
public class PelvevanDynamicMenus
{
    public List<PelvevanDynamicMenu> Menus { get; set; } = new();
}

using System.Collections.Generic;

namespace Pelvevan.Models.PelvevanMenus;

/// <summary>
/// One dynamic menu of a solution and the method actions its entries call.
/// </summary>
public class PelvevanDynamicMenu
{
    public string Name { get; set; }
    public List<string> MethodIds { get; set; } = new();
}

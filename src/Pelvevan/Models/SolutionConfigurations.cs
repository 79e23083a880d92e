using System.Collections.Generic;
using Pelvevan.Models.Actions;
using Pelvevan.Models.Template;

namespace Pelvevan.Models;

/// <summary>
/// The stored configuration of a solution: all its actions, the cards that show business entity
/// records, and its built user interface.
/// </summary>
public class SolutionConfigurations
{
    public List<IAction> Actions { get; set; } = new();
    public List<BeCard> BusinessEntityCards { get; set; } = new();
    public SolutionBuilding Building { get; set; } = new();
}

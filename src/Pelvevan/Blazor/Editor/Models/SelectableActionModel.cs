/*
 * Wraps one action for a selectable editor list, with selected and disabled flags and a related
 * action list.
 */
using Pelvevan.Models.Actions;
using System.Collections.Generic;

namespace Pelvevan.Blazor.Editor.Models;

public class SelectableActionModel
{
    public IAction Action { get; set; } = default!;
    public bool IsSelected { get; set; }
    public bool Disabled { get; set; }
    public List<IAction> UsedInMethods { get; set; } = default!;
}

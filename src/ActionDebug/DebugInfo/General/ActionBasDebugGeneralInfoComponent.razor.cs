/*
 * Code-behind that passes one action into its general debug info view.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.General;

public partial class ActionBasDebugGeneralInfoComponent
{
    [Parameter] public IAction Action { get; set; }
}

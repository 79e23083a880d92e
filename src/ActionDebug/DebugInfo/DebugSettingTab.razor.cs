/*
 * Code-behind of a Blazor component whose only input is an IAction supplied through a component
 * parameter, with no logic of its own.
 */
using Pelvevan.Models.Actions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Models.PelvevanModels;
using System.ComponentModel;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo;

public partial class DebugSettingTab : PelvevanSolutionComponentBase
{
    [Parameter]
    public IAction Action { get; set; }
}

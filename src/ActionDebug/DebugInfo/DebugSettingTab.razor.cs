using Pelvevan.Blazor.Components.Base;
using Pelvevan.Blazor.Services.StateContainer;
using Pelvevan.Models.Actions;
using Pelvevan.Models.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Models.BusinessEntities;
using Pelvevan.Models.PelvevanModels;
using System.ComponentModel;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo;

public partial class DebugSettingTab : PelvevanSolutionComponentBase
{
    /// <summary>
    /// Chooses the settings view by the runtime type of this action; the markup matches cases in
    /// order, so LoopAction must stay above ILoopDependable to get its own view.
    /// </summary>
    [Parameter]
    public IAction Action { get; set; }
}

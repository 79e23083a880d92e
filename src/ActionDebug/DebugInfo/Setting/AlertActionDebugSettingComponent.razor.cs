/*
 * Code-behind of a Blazor component whose only input is an AlertAction supplied through a
 * component parameter.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Setting
{
    public partial class AlertActionDebugSettingComponent : PelvevanSolutionComponentBase
    {
        [Parameter]
        public AlertAction AlertAction { get; set; }
    }
}

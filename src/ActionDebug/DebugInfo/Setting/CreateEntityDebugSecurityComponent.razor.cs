/*
 * Code-behind of a Blazor component whose only input is a CreateEntityAction supplied through a
 * component parameter, with no other members.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Setting
{
    public partial class CreateEntityDebugSecurityComponent : PelvevanSolutionComponentBase
    {
        [Parameter]
        public CreateEntityAction CreateEntityAction { get; set; }
    }
}

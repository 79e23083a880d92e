using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.Variables
{
    public partial class NewVariableComponent : PelvevanSolutionComponentBase
    {
        /// <summary>The action that gets the variable.</summary>
        [Parameter] public IAction Action { get; set; }
        /// <summary>How the new variable is passed on (cascaded, index item, ...).</summary>
        [Parameter] public ActionVariableAccessType VariableType { get; set; }
        /// <summary>Raised with the new variable; the caller adds it to the action.</summary>
        [Parameter] public EventCallback<ActionVariableMeta> OnCreate { get; set; }

        private string name;
        private ActionVariableTypes type;

        private async Task Create()
        {
            var variable = new ActionVariableMeta(Action)
            {
                Name = name.Trim(),
                Type = type,
                AccessType = VariableType
            };
            name = null;
            await OnCreate.InvokeAsync(variable);
        }
    }
}

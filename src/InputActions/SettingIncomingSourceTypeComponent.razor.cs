/*
 * Loads every variable meta from InputAction each time parameters are set. It then keeps the meta
 * whose ID equals SourceBaseSettings.TargetVariable in a field, which is left null when none
 * matches.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Pelvevan.Models.Actions;
using System.Collections.Generic;
using System.Linq;

namespace Pelvevan.Blazor.Editor.Components.Actions.InputActions
{

    /// <summary>
    /// Represents a SettingIncomingSourceTypeComponent in the Pelvevan.Blazor.Editor.Components.Actions.InputActions namespace.
    /// </summary>
    public partial class SettingIncomingSourceTypeComponent : PelvevanSolutionComponentBase
    {
        [Parameter]
        public InputActionParameter InputActionParameter { get; set; }

        [Parameter]
        public SourceBaseSettings SourceBaseSettings { get; set; }

        [Parameter]
        public InputAction InputAction { get; set; }

        private List<ActionVariableMeta> actionVariableMetas;
        private ActionVariableMeta incomingMeta;

        /// <summary>
        /// InputAction and SourceBaseSettings are both dereferenced here, so both must be set.
        /// </summary>
        protected override void OnParametersSet()
        {
            actionVariableMetas = InputAction.GetAllActionVariableMetas();

            FindIncomingTargetMeta();
        }

        private void FindIncomingTargetMeta()
        {

            // FirstOrDefault takes the first match if IDs repeat. The metas are fetched again here
            // rather than read from actionVariableMetas.
            incomingMeta = InputAction.GetAllActionVariableMetas().FirstOrDefault(av => av.ID == SourceBaseSettings.TargetVariable);

        }

    }
}


namespace Pelvevan.Blazor.Editor.Components.Actions.InputActions.IncomingVariableSource
{
    /// <summary>
    /// Represents an IncomingComboboxSettingsComponent in the Pelvevan.Blazor.Editor.Components.Actions.IncomingVariableSource namespace.
    /// </summary>
    public partial class IncomingComboboxSettingsComponent : PelvevanSolutionComponentBase
    {
    }
}
